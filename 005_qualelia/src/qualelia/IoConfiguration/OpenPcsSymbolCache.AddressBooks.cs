/*
 * OpenPcsSymbolCache (rest): reads the OpenPCS address books (*.adr in the OpenPCS symbol folder,
 * as the server writes them: one tab-separated row per block "name, image index, variable count,
 * block count" followed by its variable rows "name, type" and its child blocks, each level
 * indented by one more tab) into the block tree.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace qualelia.IoConfiguration
{
    public partial class OpenPcsSymbolCache
    {
        protected bool LoadAddressBooks()
        {
            List<COpenPcsBlock> loaded = new List<COpenPcsBlock>();
            string[] files;
            try
            {
                files = Directory.GetFiles(this.symbolPath, "*.adr");
            }
            catch (Exception ex)
            {
                this.LogError(string.Format("Cannot read addressbook path {0} : {1}", this.symbolPath, ex.Message));
                files = new string[0];
            }
            foreach (string file in files)
            {
                CAddressBook book = null;
                try
                {
                    book = new CAddressBook(file, false);
                    while (book.NextNonEmptyLine())
                        loaded.Add(new COpenPcsBlock(null, book, 0));
                }
                catch (Exception ex)
                {
                    this.LogError(string.Format("Error reading {0} : {1}", file, ex.Message));
                }
                finally
                {
                    if (book != null)
                        book.Close();
                }
            }
            this.blocks = loaded;
            return true;
        }
    }
}
