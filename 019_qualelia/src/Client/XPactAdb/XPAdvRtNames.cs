/*
 * Reads a comma-separated file through the CAddressBook base and maps header names to column
 * positions. The constructor takes headers from the line current after two NextNonEmptyLine calls.
 * GetColumnIndex then turns a name into a segment index, and ParseCurrentLine replaces the base
 * parsing with a quote-aware Split that trims each field.
 */
using System;
using System.IO;
using qualelia.IoConfiguration;
using System.Collections.Generic;

namespace qualelia.Client.XPactAdb
{
    internal class XPAdvRtNames : CAddressBook
    {
        long fileSize;

        Dictionary<string, int> columns;

        public XPAdvRtNames(string fileName) : base(fileName, false, new char[] { ',' })
        {
            columns = new Dictionary<string, int>();
            // Column indexes come from whichever line is current after these two calls.
            NextNonEmptyLine(); NextNonEmptyLine();
            for (int i = 0; i < NrSegments; i++)
            {
                try
                {
                    // Dictionary.Add throws on a repeated name, so the first occurrence keeps its
                    // index.
                    columns.Add(this[i], i);
                }
                catch (Exception)
                {
                    // ignore duplicate columns
                }
            }
            // Length is read once here, and Reader must be a StreamReader or the cast throws.
            fileSize = ((StreamReader)Reader).BaseStream.Length;
        }

        /// <summary>
        /// A missing optional column yields -1, which callers must check before indexing segments.
        /// </summary>
        public int GetColumnIndex(string colName, bool bOptional)
        {
            int index;
            if (columns.TryGetValue(colName, out index))
                return index;
            else if (bOptional)
                return -1;
            throw new Exception(string.Format(Properties.Resources.ColumnNotFound, colName, FileName));
        }

        public bool IsEof()
        {
            return ((StreamReader)Reader).EndOfStream;
        }

        public long FileSize
        {
            get { return fileSize; }
        }

        protected override void ParseCurrentLine()
        {
            if (CurrentLine == null)
            {
                // A null line gives zero segments instead of reaching Split.
                segments = new string[0];
                return;
            }

            segments = Split(CurrentLine);
            for (int i = 0; i < segments.Length; i++)
                segments[i] = segments[i].Trim();
        }

        private string[] Split(string source)
        {
            char separator = separators[0];
            List<string> result = new List<string>();
            int resultPtr = 0;
            bool quoted = false;
            // The output never grows longer than the input, so a buffer of the source length
            // cannot overflow.
            char[] resultBuffer = new char[source.Length];
            char prev = '\0';
            foreach (char c in source)
            {
                if (quoted)
                {
                    if (c == '"')
                        quoted = false;
                    else
                        resultBuffer[resultPtr++] = c;
                }
                else
                {
                    // Quotes only group text. A quote not preceded by a backslash opens quoted
                    // mode, and the next quote of any kind closes it, with both quotes dropped.
                    // For example, a,"b,c",d gives a, b,c and d, while a backslash before a quote
                    // is kept along with that quote.
                    if (c == separator)
                    {
                        result.Add(new string(resultBuffer, 0, resultPtr));
                        resultPtr = 0;
                    }
                    else if (c == '"' && prev != '\\')
                        quoted = true;
                    else
                        resultBuffer[resultPtr++] = c;
                }
                prev = c;
            }
            // The last field is added even when it is empty, so "a," yields two segments and an
            // empty line yields one.
            result.Add(new string(resultBuffer, 0, resultPtr));
            return result.ToArray();
        }
    }
}
