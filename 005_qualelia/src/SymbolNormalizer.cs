/*
 * Resolves dotted symbol names against a project symbol index, loaded from toc.ini in a configured
 * directory, through one shared instance. The lookup methods load the index lazily on first use.
 * Each lookup then walks the hierarchy level by level: configuration, resource, nested blocks,
 * then variable, or for RFM symbols configuration, RFM block and variable. Static helpers split
 * names into segments, strip array indices and match names case-insensitively, and errors go to a
 * logger shared by the class.
 */
using qualelia.IoConfiguration;
using qualelia.Logging;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.IO;

public class SymbolNormalizer
{
    #region variables

    public CXPAdvProject Project;
    protected static SymbolNormalizer current;
    /// <summary>
    /// Static, but assigned by the instance constructor; LogError relies on that constructor having
    /// run through Instance.
    /// </summary>
    protected static IErrorReporter logger;
    protected String symbolPath;
    protected Boolean bLoaded;

    #endregion

    #region methodes

    /// <summary>
    /// Creates the shared instance on first access and returns that same instance afterwards.
    /// </summary>
    public static SymbolNormalizer Instance
    {
        get
        {
            if (current == null)
                current = new SymbolNormalizer();

            return current;
        }
    }

    /// <summary>
    /// Returns false without loading when already loaded and not forced. The flag is set before the
    /// ini file is read, so a failed load is not retried until forceReload is passed.
    /// </summary>
    public virtual Boolean Load(Boolean forceReload)
    {
        if (bLoaded && !forceReload)
            return false;

        bLoaded = true;
        return Project.LoadIniFile(Path.Combine(symbolPath, "toc.ini"));
    }

    public void LogError(String message)
    {
        logger.ReportError(message);
    }

    /// <summary>
    /// Splits on dots, but a backslash skips the character after it, so an escaped dot stays inside
    /// its segment with the backslash kept. For example, a.b\.c.d gives a, b\.c and d, and a..b
    /// gives an empty middle segment.
    /// </summary>
    public static string[] SplitPath(String symbolName)
    {
        List<String> erg = null;
        Int32 start = 0;

        erg = new List<String>();
        for (Int32 sum = 0; sum < symbolName.Length; sum++)
            if (symbolName[sum] == '.')
            {
                if (sum == start)
                    erg.Add(String.Empty);
                else
                    erg.Add(symbolName.Substring(start, sum - start));
                start = sum + 1;
            }
            else if (symbolName[sum] == '\\')
                sum++;

        // Adds the final segment unless the name ended with a dot. An input with no dot, including
        // an empty one, comes back as a single element, so the result is never empty.
        if (start == 0 || start != symbolName.Length)
            erg.Add(symbolName.Substring(start, symbolName.Length - start));

        return erg.ToArray();
    }

    /// <summary>
    /// Removes a trailing bracketed index, so Blk[3] becomes Blk. A name that starts with the
    /// bracket, such as [3], is returned unchanged because pos must be above 0.
    /// </summary>
    public static string StripIndex(String blockName)
    {
        String erg;

        if (blockName.EndsWith("]"))
        {
            Int32 pos = blockName.LastIndexOf('[');
            if (pos > 0)
            {
                erg = blockName.Substring(0, pos);
                return erg;
            }
        }

        erg = blockName;
        return erg;
    }

    /// <summary>
    /// Returns the text before the first dot, for example Cfg from Cfg.Res.Var. It returns an empty
    /// string when there is no dot or the name starts with one, and unlike SplitPath it ignores
    /// backslash escapes.
    /// </summary>
    public static string GetFirstSegment(String symbolName)
    {
        String erg;

        Int32 pos = symbolName.IndexOf('.');
        if (pos > 0)
            erg = symbolName.Substring(0, pos);
        else
            erg = String.Empty;

        return erg;
    }

    /// <summary>
    /// Returns the text between the first two dots, for example Res from Cfg.Res.Var, or an empty
    /// string unless there are at least two dots.
    /// </summary>
    public static string GetSecondSegment(String symbolName)
    {
        String erg;

        Int32 pos1 = symbolName.IndexOf('.', 0);
        if (pos1 < 0)
            erg = String.Empty;
        else
        {
            Int32 pos2 = symbolName.IndexOf('.', pos1 + 1);
            if (pos2 < 0)
                erg = String.Empty;
            else
                erg = symbolName.Substring(pos1 + 1, pos2 - pos1 - 1);
        }

        return erg;
    }

    /// <summary>
    /// Skips the first segment, so Cfg.Res.Blk.Var gives Res and Blk.Var. With fewer than two dots
    /// it returns false and leaves both refs unchanged.
    /// </summary>
    public static Boolean TrySplitSegments(String symbolName, ref String resName, ref String rest)
    {
        Int32 pos;

        Int32 pos1 = symbolName.IndexOf('.', 0);
        if (pos1 < 0)
            return false;
        else
        {
            pos = symbolName.IndexOf('.', pos1 + 1);
            if (pos < 0)
                return false;
            else
            {
                resName = symbolName.Substring(pos1 + 1, pos - pos1 - 1);
                rest = symbolName.Substring(pos + 1, symbolName.Length - pos - 1);
                return true;
            }
        }
    }

    public Boolean TryFindVar(String symbolName, ref CXPAdvConfig config, ref CXPAdvResource res, ref CXPAdvBlock outBlock, ref CXPAdvVar var)
    {
        String[] hierarchy = null;
        CXPAdvBlock block = null;
        List<CXPAdvBlock> blocks2 = null;

        // All outputs are cleared first. On failure, the levels that did match stay set, so a
        // caller can see how far the lookup got.
        config = null;
        res = null;
        outBlock = null;
        var = null;

        if (symbolName == null)
            return false;

        if (!bLoaded)
            this.Load(false);

        hierarchy = SplitPath(symbolName);
        if (hierarchy.Length < 1)
            return false;
        config = FindBlock(hierarchy[0], Project.Configurations);
        if (config == null)
            return false;
        if (hierarchy.Length < 2)
            return false;
        res = FindBlock(hierarchy[1], config.Resources);
        if (res == null)
            return false;
        // The resource's blocks are loaded on demand before they are searched.
        res.Load();
        if (hierarchy.Length < 3)
            return false;
        blocks2 = res.Blocks;

        // Middle segments are walked as nested blocks and the last segment is the variable, so at
        // least four segments are needed; for Cfg.Res.Var the loop never runs and the lookup
        // fails. The lookup also fails at the first unmatched block, with outBlock left at the
        // deepest matched one.
        for (Int32 count = 2; count < hierarchy.Length - 1; count++)
        {
            block = FindBlock(hierarchy[count], blocks2);
            if (block == null)
                return false;
            outBlock = block;
            blocks2 = block.Blocks;
        }
        if (outBlock == null)
            return false;
        var = FindBlock(hierarchy[hierarchy.Length - 1], outBlock.Variables);
        if (var != null)
            return true;
        else
            return false;
    }

    public CXPAdvVar GetVar(String symbolName)
    {
        CXPAdvVar var = null;
        CXPAdvConfig config;
        CXPAdvResource res;
        CXPAdvBlock block;

        config = null;
        res = null;
        block = null;

        if (this.TryFindVar(symbolName, ref config, ref res, ref block, ref var))
            return var;
        return null;
    }

    /// <summary>
    /// Uses three fixed levels, configuration, RFM block and variable; any segments after the third
    /// are ignored.
    /// </summary>
    public Boolean TryFindRfmVar(String symbolName, ref CXPAdvConfig config, ref CXPAdvRfmBlock outBlock, ref CXPAdvRfmVar var)
    {
        String[] hierarchy = null;

        config = null;
        outBlock = null;
        var = null;

        if (symbolName == null)
            return false;

        if (!bLoaded)
            this.Load(false);

        hierarchy = SplitPath(symbolName);
        if (hierarchy.Length < 1)
            return false;
        config = FindBlock(hierarchy[0], Project.Configurations);
        if (config == null)
            return false;
        else if (config.RfmVars == null)
            return false;
        if (hierarchy.Length < 2)
            return false;
        // The RFM blocks are loaded on demand before they are searched.
        config.RfmVars.Load();
        outBlock = FindBlock(hierarchy[1], config.RfmVars.Blocks);
        if (outBlock == null)
            return false;
        if (hierarchy.Length < 3)
            return false;
        var = FindBlock(hierarchy[2], outBlock.Variables);
        if (var != null)
            return true;
        else
            return false;
    }

    public CXPAdvRfmVar GetRfmVar(String symbolName)
    {
        CXPAdvRfmVar var = null;
        CXPAdvConfig config = null;
        CXPAdvRfmBlock block = null;

        if (this.TryFindRfmVar(symbolName, ref config, ref block, ref var))
            return var;
        return null;
    }
    #endregion

    #region constructor

    /// <summary>
    /// Protected, so instances come only from Instance. Nothing is loaded here; the constructor
    /// only reads the symbol directory setting and sets up the logger.
    /// </summary>
    protected SymbolNormalizer()
    {
        Project = new CXPAdvProject();
        symbolPath = ConfigLoader.GetSymbolPath("XPactAdv");
        bLoaded = false;
        logger = new AdvancedSymbolLogger();
    }

    static SymbolNormalizer()
    {
    }

    #endregion

    #region methods
    /// <summary>
    /// Deletes the symbol directory recursively and recreates it empty. Each step catches and logs
    /// its own error, so creation is still attempted after a failed delete.
    /// </summary>
    protected void ResetSymbolDirectory()
    {
        Exception deleteError = null;
        Exception createError = null;
        try
        {
            if (Directory.Exists(symbolPath))
                Directory.Delete(symbolPath, true);
        }
        catch (Exception ex)
        {
            deleteError = ex;
            this.LogError(String.Format("Error deleting addressbooks in {0} : {1}", symbolPath, deleteError.Message));
        }
        try
        {
            Directory.CreateDirectory(symbolPath);
        }
        catch (Exception ex)
        {
            createError = ex;
            this.LogError(String.Format("Error creating addressbookpath at {0} : {1}", symbolPath, createError.Message));
        }
    }

    /// <summary>
    /// Case-insensitive linear search that returns the first item whose name matches, or null; the
    /// overloads below repeat it for each symbol type.
    /// </summary>
    public static CXPAdvConfig FindBlock(string name, List<CXPAdvConfig> list)
    {
        for (Int32 count = 0; count < list.Count; count++)
            if (String.Compare(name, list[count].Name, true) == 0)
                return list[count];
        return null;
    }

    public static CXPAdvResource FindBlock(string name, List<CXPAdvResource> list)
    {
        for (Int32 count = 0; count < list.Count; count++)
            if (String.Compare(name, list[count].Name, true) == 0)
                return list[count];
        return null;
    }

    public static CXPAdvBlock FindBlock(string name, List<CXPAdvBlock> list)
    {
        for (Int32 count = 0; count < list.Count; count++)
            if (String.Compare(name, list[count].Name, true) == 0)
                return list[count];
        return null;
    }

    public static CXPAdvVar FindBlock(string name, List<CXPAdvVar> list)
    {
        for (Int32 count = 0; count < list.Count; count++)
            if (String.Compare(name, list[count].Name, true) == 0)
                return list[count];
        return null;
    }

    public static CXPAdvRfmBlock FindBlock(string name, List<CXPAdvRfmBlock> list)
    {
        for (Int32 count = 0; count < list.Count; count++)
            if (String.Compare(name, list[count].Name, true) == 0)
                return list[count];
        return null;
    }

    public static CXPAdvRfmVar FindBlock(string name, List<CXPAdvRfmVar> list)
    {
        for (Int32 count = 0; count < list.Count; count++)
            if (String.Compare(name, list[count].Name, true) == 0)
                return list[count];
        return null;
    }
    #endregion

}
