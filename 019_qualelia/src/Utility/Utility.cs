/*
 * Small client helpers: a disposable that shows the wait cursor for the length of a using block,
 * path conversions against a data root folder, and a natural-order comparer for named blocks and
 * variables. ClientPath keeps one static root that every conversion uses; the static constructor
 * sets it and SetRootPath replaces it. The comparer walks two names character by character and
 * hands each pair of digit runs to CompareNum, which compares them by numeric value so that "a_2"
 * sorts before "a_10".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;

using qualelia.IoConfiguration;

namespace qualelia.Utility
{
    internal class WaitCursor : IDisposable
    {
        private Cursor savedCursor;
        public WaitCursor()
        {
            // The previous cursor is saved so Dispose can restore it. Nested WaitCursors therefore
            // unwind to the cursor that was in effect when the outermost one started.
            savedCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = savedCursor;
        }
    }

    internal class ClientPath
    {
        static ClientPath()
        {
            if (Environment.OSVersion.Version.Major < 6)
                rootPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData); //for XP et.al.
            else
                rootPath =
                    Environment.GetFolderPath(
                        Environment.SpecialFolder.LocalApplicationData); //for vista and higher
            // The root ends with a backslash so that GetAbsolutePath can append a relative path
            // directly.
            rootPath += "\\qualelia\\qualeliaPda\\";
        }

        private static string rootPath;
        public static string GetRelativePath(string absPath)
        {
            if (absPath == null) return null;
            else
            {
                // The first occurrence of the root is removed wherever it appears, and the match
                // is case-sensitive. With root "C:\Data\", the path "C:\Data\cfg\a.xml" becomes
                // "cfg\a.xml", while "c:\data\cfg\a.xml" is returned unchanged.
                int i = absPath.IndexOf(rootPath);
                if (i > -1)
                {
                    return absPath.Remove(i, rootPath.Length);
                }
                else return absPath;
            }
        }

        public static string GetAbsolutePath(string relPath)
        {
            // A colon anywhere or a leading backslash marks the path as absolute, so it comes back
            // unchanged. Any other path is appended to the root, which reverses GetRelativePath.
            if (relPath == null) return null;
            else if (relPath.Length == 0) return rootPath;
            else if (relPath.IndexOf(':') != -1 || relPath[0] == '\\')
                return relPath;
            else
                return (rootPath + relPath);
        }

        public static string SetRootPath(string path)
        {
            // A trailing backslash is added when missing so the root keeps the form the other
            // methods rely on. path must not be null.
            if (!path.EndsWith("\\"))
                rootPath = path + "\\";
            else
                rootPath = path;

            return rootPath;
        }
    }

    public class SymbolObjectNumericComparer : IComparer<CXPAdvBlock>, IComparer<CXPAdvVar>
    {
        public int Compare(CXPAdvBlock x, CXPAdvBlock y)
        {
            return (Compare(x.Name, y.Name));
        }
        public int Compare(CXPAdvVar x, CXPAdvVar y)
        {
            return (Compare(x.Name, y.Name));
        }

        private int Compare(string s1, string s2)
        {
            // Empty names sort first, and a name starting with a symbol sorts before one starting
            // with a letter or digit.
            if (s1.Length == 0 && s2.Length == 0) return 0;
            if (s1.Length == 0) return -1;
            if (s2.Length == 0) return 1;
            bool c1 = Char.IsLetterOrDigit(s1, 0);
            bool c2 = Char.IsLetterOrDigit(s2, 0);
            if (c1 && !c2) return 1;
            if (!c1 && c2) return -1;
            int i1 = 0, i2 = 0, result = 0;
            // Both names are walked with separate indexes, since a digit run can span a different
            // number of characters in each. Letters compare ignoring case, two symbols compare by
            // raw character code, a symbol sorts before a letter, and a digit sorts before any
            // non-digit, so "a1" comes before "ab". The result is a raw character difference, not
            // only -1 or 1.
            do
            {
                bool n1 = Char.IsDigit(s1, i1);
                bool n2 = Char.IsDigit(s2, i2);
                if (!n1 && !n2)
                {
                    bool letter1 = Char.IsLetter(s1, i1);
                    bool letter2 = Char.IsLetter(s2, i2);
                    if ((letter1 && letter2) || (!letter1 && !letter2))
                    {
                        if (letter1 && letter2)
                            result = Char.ToLower(s1[i1]) - Char.ToLower(s2[i2]);
                        else
                            result = s1[i1] - s2[i2];
                        if (result != 0) return result;
                    }
                    else
                    {
                        if (!letter1 && letter2) return -1;
                        else if (letter1 && !letter2) return 1;
                    }
                }
                else if (n1 && n2)
                {
                    result = CompareNum(s1, ref i1, s2, ref i2);
                    if (result != 0) return result;
                }
                else if (n1)
                    return -1;
                else if (n2)
                    return 1;
                // After CompareNum, each index rests on the last digit of its run, so this step
                // moves both indexes past the numbers.
                i1++;
                i2++;
                // When one name runs out while all compared parts are equal, the shorter name
                // sorts first, so "ab" comes before "abc".
                if (i1 >= s1.Length && i2 >= s2.Length)
                    return 0; //equal
                else if (i1 >= s1.Length) //s1 is shorter
                    return -1;
            } while (i2 < s2.Length); //s2 is shorter
            return 1;
        }

        private int CompareNum(string s1, ref int i1, string s2, ref int i2)
        {   //for correct sorting of filenames like a_1.mdf, a_10.mdf
            //i1 and i2 point at the first digits when called
            //after the call thay are pointing at the last digits
            int nzStart1 = i1, nzStart2 = i2; //non zero start
            int end1 = i1, end2 = i2;
            ScanNumEnd(s1, i1, out end1, out nzStart1);
            ScanNumEnd(s2, i2, out end2, out nzStart2);
            int start1 = i1;
            i1 = end1 - 1;
            int start2 = i2;
            i2 = end2 - 1;
            // Numbers are compared first by their count of significant digits. For "10" against
            // "9" the lengths are 2 and 1, so the result is 1 without comparing any digits.
            int nzLength1 = end1 - nzStart1;
            int nzLength2 = end2 - nzStart2;
            if (nzLength1 < nzLength2)
                return -1;
            else if (nzLength1 > nzLength2)
                return 1;
            int j1 = nzStart1, j2 = nzStart2;
            int diff;
            // With equal significant lengths, a left-to-right digit comparison decides which value
            // is larger.
            while (j1 <= i1)
            {
                diff = s1[j1] - s2[j2];
                if (diff != 0) return diff;
                j1++;
                j2++;
            }
            int length1 = end1 - start1;
            int length2 = end2 - start2;
            // Equal values written with different leading zeros are ordered by total length,
            // longer first, so "007" sorts before "7". A run of only zeros has no significant
            // digits, so "0" and "00" also fall through to here.
            if (length1 == length2) return 0;
            if (length1 > length2) return -1;
            return 1;
        }

        private void ScanNumEnd(string s, int start, out int end, out int nzStart)
        {
            // end stops one past the last digit of the run or at the end of the string, and
            // nzStart moves past leading zeros only. For "0070", nzStart ends at index 2, on the
            // 7, and end ends at 4.
            nzStart = start;
            end = start;
            bool countZeros = true;
            while (Char.IsDigit(s, end))
            {
                if (countZeros && s[end] == '0')
                    nzStart++;
                else
                    countZeros = false;
                end++;
                // Returning at the end of the string keeps IsDigit from being called past the last
                // character.
                if (end >= s.Length) return;
            }
        }
    } //class SymbolObjectNumericComparer
}
