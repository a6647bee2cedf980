/*
 * Keeps a lazily created shared FM458 configuration whose constructor takes its symbol path from
 * the config loader. After an address book reload that reports a change, the CPUs are re-indexed
 * by short name, the drop-down name list of FM458CpuNameEditor is rebuilt, and pathToCpu is
 * cleared. Load only loads the CPUs and returns false.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Collections;
using qualelia.Utility;

using qualelia.IoConfiguration;

/// <summary>
/// X-Config Object für FM458
/// </summary>
public class Fm458Config : ConfigBase
{
    #region Singelton
    /// <summary>
    /// Singelton: Modul-Instance
    /// </summary>
    protected static ConfigBase currentFmConfig;

    /// <summary>
    /// Singelton: Modul-Instance
    /// </summary>
    public static ConfigBase Instance
    {
        // The first access creates the instance; the setter may replace it, and setting null makes
        // the next access create a fresh one.
        get
        {
            if (currentFmConfig == null)
            {
                currentFmConfig = new Fm458Config();

            }
            return currentFmConfig;
        }
        set
        {
            if (currentFmConfig == value)
                return;
            currentFmConfig = value;
        }
    }

    #endregion

    #region IDeviceCollection Members

    public override bool ReloadAddressbooks(bool reloadAddressbook)
    {
        bool result = base.ReloadAddressbooks(reloadAddressbook);

        if (result)
        {
            Fm458Config.FillCpuLists(this.Cpus, this.ShortCpus);
            this.pathToCpu.Clear();
        }

        return result;
    }

    /// <summary>
    /// The editor array keeps the order of arCpus, while the SortedList orders by short name.
    /// SortedList.Add throws ArgumentException if two CPUs map to the same short name, which leaves
    /// the editor array only partly filled.
    /// </summary>
    public static void FillCpuLists(ArrayList arCpus, SortedList slCpus)
    {
        slCpus.Clear();
        CpuInfo buf = null;
        string shortName = null;
        FM458CpuNameEditor.Cpus = new string[arCpus.Count];

        for (int i = 0; i < arCpus.Count; i++)
        {
            buf = ((CpuInfo)arCpus[i]);
            shortName = CpuInfo.GetCpuName(buf.Name);
            slCpus.Add(shortName, buf);                      // short names for internal calculating and storage in memory
            FM458CpuNameEditor.Cpus[i] = shortName;  // short names for displaying on the screen

        }
    }
    #endregion

    #region Constructor

    /// <summary>
    /// Constructor (initial): sets the symbol path
    /// </summary>
    protected Fm458Config()
    {
        this.localSymbolPath = ConfigLoader.GetSymbolPath("FM458");
    }
    #endregion

    #region Overrides

    protected override bool Load()
    {
        this.LoadCpus();
        return false;
    }

    #endregion
}
