/*
 * Holds the catalog of bus terminal descriptors for the whole process. The static constructor
 * loads it once from the terminal config file. Entries are split by type into analog, digital,
 * complex and eco-complex arrays, each sorted. GetComplexTerminals and FindTerminal look entries
 * up by TypeNr, and eco variants replace or take precedence over complex entries when requested.
 * If reading or parsing fails, all four arrays are empty, so lookups return empty arrays or null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.Logging;

/// <summary>
/// Catalog of the known bus terminals, loaded from the terminal xml file
/// </summary>
public class TerminalCatalog
{
    /// <summary>
    /// Assigned only by LoadTerminals, either all from the file or all empty.
    /// </summary>
    private static TerminalDescriptor[] analogTerminals;
    private static TerminalDescriptor[] digitalTerminals;
    private static TerminalDescriptor[] complexTerminals;
    private static TerminalDescriptor[] ecoComplexTerminals;

    /// <summary>
    /// Runs before the first static member is used. Parse errors are caught inside LoadTerminals,
    /// so they leave an empty catalog.
    /// </summary>
    static TerminalCatalog()
    {
        LoadTerminals();
    }

    /// <summary>
    /// Returns the shared array itself, so a caller that writes into it changes the catalog for
    /// everyone.
    /// </summary>
    public static TerminalDescriptor[] AnalogTerminals
    {
        get
        {
            return analogTerminals;
        }
    }

    public static TerminalDescriptor[] DigitalTerminals
    {
        get
        {
            return digitalTerminals;
        }
    }

    /// <summary>
    /// Returns the complex terminals, replaced by their eco variants if requested
    /// </summary>
    /// <param name="eco">use eco variants where available</param>
    /// <returns>the complex terminals</returns>
    public static TerminalDescriptor[] GetComplexTerminals(bool eco)
    {
        // Without eco, the shared array is returned directly.
        if (!eco)
            return complexTerminals;

        // Works on a shallow copy, so substitution does not change complexTerminals; the
        // descriptors themselves are still shared. Example: complex [A, B] and eco [B2], where B2
        // has B's TypeNr, gives [A, B2].
        TerminalDescriptor[] result = complexTerminals.Clone() as TerminalDescriptor[];
        for (int i = 0; i < result.Length; i++)
        {
            string typeNr = result[i].TypeNr;
            // The first eco entry with a matching TypeNr wins. Complex terminals without an eco
            // twin stay unchanged.
            for (int j = 0; j < ecoComplexTerminals.Length; j++)
            {
                if (ecoComplexTerminals[j].TypeNr.Equals(typeNr))
                {
                    result[i] = ecoComplexTerminals[j];
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Finds a terminal by its type number
    /// </summary>
    /// <param name="typeNr">type number</param>
    /// <param name="eco">search the eco variants before the complex terminals</param>
    /// <returns>the terminal or null</returns>
    public static TerminalDescriptor FindTerminal(string typeNr, bool eco)
    {
        // Searches analog, then digital, then eco when requested, then complex, and the first
        // match wins. So a TypeNr found in both eco and complex returns the eco descriptor when
        // eco is true.
        foreach (TerminalDescriptor descriptor in analogTerminals)
        {
            if (descriptor.TypeNr.Equals(typeNr))
                return descriptor;
        }
        foreach (TerminalDescriptor descriptor in digitalTerminals)
        {
            if (descriptor.TypeNr.Equals(typeNr))
                return descriptor;
        }
        if (eco)
        {
            foreach (TerminalDescriptor descriptor in ecoComplexTerminals)
            {
                if (descriptor.TypeNr.Equals(typeNr))
                    return descriptor;
            }
        }
        foreach (TerminalDescriptor descriptor in complexTerminals)
        {
            if (descriptor.TypeNr.Equals(typeNr))
                return descriptor;
        }
        return null;
    }

    private static void LoadTerminals()
    {
        string fileName = ConfigLoader.GetConfigFilePath("wago_terminals.xml");
        try
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            doc.XmlResolver = null;
            doc.Load(fileName);
            // The document element must be Terminals. Otherwise root is null, and the call below
            // throws into the catch, which empties the catalog.
            XmlElement root = doc.SelectSingleNode("child::Terminals") as XmlElement;
            List<TerminalDescriptor> analog = new List<TerminalDescriptor>();
            List<TerminalDescriptor> digital = new List<TerminalDescriptor>();
            List<TerminalDescriptor> complex = new List<TerminalDescriptor>();
            List<TerminalDescriptor> ecoComplex = new List<TerminalDescriptor>();
            XmlNodeList nodes = root.GetElementsByTagName("Terminal");
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode node = nodes.Item(i);
                // A missing or non-numeric Type attribute throws and aborts the whole load. The
                // fields are assigned only after the loop, so nothing is left half filled.
                int type = int.Parse(node.Attributes["Type"].InnerText);
                TerminalDescriptor descriptor;
                // Type 1 is digital, 2 is analog and 3 is complex; terminals of any other type are
                // skipped silently.
                switch (type)
                {
                    case 1:
                        descriptor = new TerminalDescriptor(type, node);
                        digital.Add(descriptor);
                        break;
                    case 2:
                        descriptor = new TerminalDescriptor(type, node);
                        analog.Add(descriptor);
                        break;
                    case 3:
                        descriptor = new TerminalDescriptor(type, node);
                        // Only the presence of the Eco attribute counts; its value is not read.
                        if (node.Attributes["Eco"] != null)
                            ecoComplex.Add(descriptor);
                        else
                            complex.Add(descriptor);
                        break;
                }
            }
            // Sort uses TerminalDescriptor's default comparison, so the array order follows that
            // descriptor ordering rather than the file order.
            analog.Sort();
            analogTerminals = analog.ToArray();
            digital.Sort();
            digitalTerminals = digital.ToArray();
            complex.Sort();
            complexTerminals = complex.ToArray();
            ecoComplex.Sort();
            ecoComplexTerminals = ecoComplex.ToArray();
        }
        catch (Exception ex)
        {
            // The failure is logged with its message, and the catalog then stays empty for the
            // lifetime of the process.
            qualeliaLogger.Log(Level.Exception, Localizer.GetString("ErrorLoadingWagoTerminals", ex.Message));
            analogTerminals = new TerminalDescriptor[0];
            digitalTerminals = new TerminalDescriptor[0];
            complexTerminals = new TerminalDescriptor[0];
            ecoComplexTerminals = new TerminalDescriptor[0];
        }
    }

    /// <summary>
    /// Instances carry no state, since all data and lookups are static.
    /// </summary>
    public TerminalCatalog()
    {
    }
}
