using System;
using System.Collections.Generic;
using qualelia.IoConfiguration;

public class AddressBookSymbols
{
    /// <summary>
    /// Name of source file
    /// </summary>
    public string Name;
    /// <summary>
    /// Block list defined in config tool
    /// </summary>
    public List<CXPactSymCategory> Categories;

    /// <summary>
    /// Address control is attached to an addressbook
    /// </summary>
    internal bool addressbookAttached;
    protected bool bLoaded;
    /// <summary>
    /// Datei-Name der Adressliste
    /// </summary>
    protected string adrFileName;
    protected DateTime adrFileTime;
    /// <summary>
    /// Maintains symfile 
    /// </summary>
    protected XPactAddressBooks symbols;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="books">The address book collection.</param>
    /// <param name="name">The identifier.</param>
    public AddressBookSymbols(XPactAddressBooks books, string name)
    {
        symbols = books;
        Name = name;
        Categories = new List<CXPactSymCategory>();

        this.Reset();
    }

    /// <summary>
    /// Attach addressbook
    /// </summary>
    /// <param name="fileName">Full path of addressbook</param>
    /// <param name="fileTime">Time stamp of addressbook</param>
    /// <returns>true, if addressbook was changed</returns>
    public bool SetFileInfo(string fileName, DateTime fileTime)
    {
        addressbookAttached = true;

        // Adressliste wurde geändert
        if (string.Compare(adrFileName, fileName, true) != 0 || adrFileTime != fileTime)
        {
            // Liste muss neu gefüllt werden
            this.Categories.Clear();

            // Die neuen Werte merken
            this.adrFileName = fileName;
            this.adrFileTime = fileTime;

            this.bLoaded = false;

            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Detach addressbook
    /// </summary>
    public void Reset()
    {
        this.addressbookAttached = false;

        this.Categories.Clear();
        this.adrFileName = String.Empty;
        this.adrFileTime = System.DateTime.Now;
    }

    /// <summary>
    /// Verwendung der Adress-Liste.
    /// </summary>
    /// <param name="progress">The progress callback.</param>
    public void Load(ProgressCallback progress)
    {
        qualelia.IoConfiguration.CAddressBook book = null;
        CXPactSymCategory curCat = null;
        try
        {
            if (bLoaded)
                return;
            bLoaded = true;

            using (book = new CAddressBook(adrFileName, false))
            {
                if (book.FileTime != adrFileTime)
                    throw new ConfigException("ErrInvalidFile", adrFileName); // aborts loading

                // total count
                int totalCount = 0;
                while (book.NextNonEmptyLine())
                {
                    if (book[0] == "Globals")
                    {
                        totalCount = Int32.Parse(book[1]);
                        break;
                    }
                }

                int curCount = 0;
                while (book.NextNonEmptyLine())
                {
                    if (book[0] == "CAT")
                    {
                        int numGlobals = Int32.Parse(book[2]);

                        // create categorydata if category
                        bool isRfm = false;
                        if (book.NrSegments > 3)
                            isRfm = book[3] == "1";
                        curCat = new CXPactSymCategory(book[1], numGlobals, isRfm);
                        Categories.Add(curCat);

                        for (int i = 0; i < numGlobals; i++)
                        {
                            // proceed to  record
                            book.NextLine();
                            CXPactSymGlobal curGlobal = new CXPactSymGlobal(curCat, book);
                            curCat.Globals.Add(curGlobal);

                            // Eventhandler aufrufen
                            if (progress != null)
                            {

                                curCount++;
                                progress(curCount, totalCount);
                            }
                        }
                    }

                }
            }
        }
        catch (Exception excp)
        {
            this.symbols.LogError(excp.Message);
        }
    }

    /// <summary>
    /// Ermittelt ob die Adress-Liste bereits geladen wurde.
    /// </summary>
    /// <value>true, wenn die Liste bereits geladen wurde</value>
    public bool IsLoaded
    {
        get
        {
            return this.bLoaded;
        }
    }

    public bool TryFindVariable(string name, ref CXPactSymCategory category, ref CXPactSymGlobal symGlobal, ref CXPactSymVar variable)
    {
        string[] parts = null;

        category = null;
        symGlobal = null;
        variable = null;

        if (name == null)
            return false;

        if (!bLoaded)
            this.Load(null);

        parts = name.Split('.');

        if (parts.Length < 1)
            return false;

        category = this.FindCategory(parts[0], this.Categories);
        if (category == null)
            return false;

        if (parts.Length < 2)
            return false;

        symGlobal = this.FindGlobal(parts[1], category.Globals);
        if (symGlobal == null)
            return false;

        if (parts.Length < 3)
            return false;

        variable = this.FindVar(parts[2], symGlobal.Variables);
        if (variable == null)
            return false;

        return true;
    }

    public CXPactSymVar FindVariable(string name)
    {
        CXPactSymVar variable = null;
        CXPactSymCategory category = null;
        CXPactSymGlobal symGlobal = null;

        category = null;
        symGlobal = null;
        this.TryFindVariable(name, ref category, ref symGlobal, ref variable);
        return variable;
    }

    public CXPactSymVar FindVariableByPath(string path, ref string prefix)
    {

        string[] globnames = null;
        CXPactSymVar variable;
        int i;
        CXPactSymGlobal symGlobal = null;
        prefix = "";
        string strippedGlobName = null;
        string altVarName = null;

        if (!bLoaded)
            this.Load(null);

        char[] delimiters = new char[1];
        delimiters[0] = '.';
        globnames = path.Split(delimiters);

        if (globnames.Length < 1)
            return null;

        prefix = globnames[0];

        if (globnames.Length < 3)
            return null;

        strippedGlobName = globnames[1].Replace("LC_vg_", ""); // throw away the prefix

        for (i = 0; i < Categories.Count; i++)
        {
            symGlobal = this.FindGlobal(strippedGlobName, Categories[i].Globals);
            if (symGlobal != null)
            {
                variable = this.FindVar(globnames[2], symGlobal.Variables);
                if (variable != null)
                    return variable;

                // check array variables
                altVarName = globnames[2] + "[0]";
                variable = this.FindVar(altVarName, symGlobal.Variables);
                if (variable != null)
                    return variable;
            }


        }


        return null;
    }

    /// <summary>
    /// Searches the specified name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="list">The list to search.</param>
    /// <returns></returns>
    protected CXPactSymCategory FindCategory(string name, List<CXPactSymCategory> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (String.Compare(name, list[i].Name, true) == 0)
                return list[i];
        }

        return null;
    }

    /// <summary>
    /// Searches the specified name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="list">The list to search.</param>
    /// <returns></returns>
    protected CXPactSymGlobal FindGlobal(string name, List<CXPactSymGlobal> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (String.Compare(name, list[i].Name, true) == 0)
                return list[i];
        }

        return null;
    }

    /// <summary>
    /// Searches the specified name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="list">The list to search.</param>
    /// <returns></returns>
    protected CXPactSymVar FindVar(string name, List<CXPactSymVar> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (String.Compare(name, list[i].Name, true) == 0)
                return list[i];
        }

        return null;
    }
}
