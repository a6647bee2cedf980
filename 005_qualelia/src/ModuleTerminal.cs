/*
 * Builds, saves and loads the signals of one bus terminal on a module. BuildSignals fills four
 * signal arrays from a terminal descriptor. Inputs hang on the module's link 0 and outputs on link
 * 1. Each signal number starts at the current length of that link's Digital or Analog array. ToXml
 * and LoadSignals handle the arrays in the fixed order AnalogIn, AnalogOut, DigitalIn, DigitalOut,
 * and they touch the output sections only while IoConfig.QualeliaLogicMode is set. Module.Links
 * must hold at least two links before building.
 */
using System;
using System.Xml;

/// <summary>
/// A bus terminal of a module with its signals
/// </summary>
[Serializable]
public class ModuleTerminal
{
    /// <summary>
    /// Replaced on every BuildSignals call; ToXml reads its TypeNr.
    /// </summary>
    public TerminalDescriptor Descriptor;
    public ModuleBase Module;
    /// <summary>
    /// After a build whose kind matches one of the three cases, every array is non-null, and arrays
    /// for an unused kind have length zero.
    /// </summary>
    public ScaledSignal[] AnalogIn;
    public ScaledSignal[] AnalogOut;
    public TerminalSignal[] DigitalIn;
    public TerminalSignal[] DigitalOut;

    /// <summary>
    /// Module has to be assigned before BuildSignals, because building reads Module.Links.
    /// </summary>
    public ModuleTerminal(ModuleBase module, TerminalDescriptor descriptor)
    {
        Module = module;
        BuildSignals(descriptor);
    }

    /// <summary>
    /// Returns the same index for every terminal, whatever its descriptor.
    /// </summary>
    public int ImageIndex
    {
        get
        {
            return 31;
        }
    }

    /// <summary>
    /// Creates the signals described by the descriptor
    /// </summary>
    /// <param name="descriptor">terminal descriptor</param>
    public void BuildSignals(TerminalDescriptor descriptor)
    {
        Descriptor = descriptor;
        // A descriptor type that matches none of the three cases leaves the arrays as they were,
        // which is null on the first build.
        switch (descriptor.Type)
        {
            case SignalKind.Digital:
                AnalogIn = new ScaledSignal[0];
                AnalogOut = new ScaledSignal[0];
                DigitalIn = new TerminalSignal[descriptor.nrInputs];
                DigitalOut = new TerminalSignal[descriptor.nrOutputs];
                if (descriptor.nrInputs > 0)
                {
                    // Example: link 0 already has 8 digital signals and nrInputs is 4, so the new
                    // DigitalIn signals get numbers 8 to 11.
                    int signalNr = Module.Links[0].Digital.Length;
                    for (int i = 0; i < descriptor.nrInputs; i++, signalNr++)
                        DigitalIn[i] = new TerminalSignal(Module.Links[0], signalNr, this);
                }
                if (descriptor.nrOutputs > 0)
                {
                    int signalNr = Module.Links[1].Digital.Length;
                    for (int i = 0; i < descriptor.nrOutputs; i++, signalNr++)
                    {
                        DigitalOut[i] = new TerminalSignal(Module.Links[1], signalNr, this);
                        // Only outputs set their direction explicitly; inputs keep whatever
                        // direction the signal constructor gives them.
                        DigitalOut[i].direction = LinkDirection.O;
                    }
                }
                break;

            case SignalKind.Analog:
                AnalogIn = new ScaledSignal[descriptor.nrInputs];
                AnalogOut = new ScaledSignal[descriptor.nrOutputs];
                DigitalIn = new TerminalSignal[0];
                DigitalOut = new TerminalSignal[0];
                if (descriptor.nrInputs > 0)
                {
                    int signalNr = Module.Links[0].Analog.Length;
                    for (int i = 0; i < descriptor.nrInputs; i++, signalNr++)
                        AnalogIn[i] = new TerminalRangedSignal(Module.Links[0], signalNr, this);
                }
                if (descriptor.nrOutputs > 0)
                {
                    int signalNr = Module.Links[1].Analog.Length;
                    for (int i = 0; i < descriptor.nrOutputs; i++, signalNr++)
                    {
                        AnalogOut[i] = new TerminalRangedSignal(Module.Links[1], signalNr, this);
                        AnalogOut[i].direction = LinkDirection.O;
                    }
                }
                break;

            case SignalKind.Complex:
            {
                // The first pass only counts, to size the arrays: Bit goes to the digital side and
                // every other data type goes to the analog side.
                int analogInCount = 0;
                int digitalInCount = 0;
                foreach (SignalInfo info in descriptor.Inputs)
                {
                    if (info.dataType == IoDataType.Bit)
                        digitalInCount++;
                    else
                        analogInCount++;
                }
                int analogOutCount = 0;
                int digitalOutCount = 0;
                foreach (SignalInfo info in descriptor.Outputs)
                {
                    if (info.dataType == IoDataType.Bit)
                        digitalOutCount++;
                    else
                        analogOutCount++;
                }

                AnalogIn = new ScaledSignal[analogInCount];
                AnalogOut = new ScaledSignal[analogOutCount];
                DigitalIn = new TerminalSignal[digitalInCount];
                DigitalOut = new TerminalSignal[digitalOutCount];

                // The counters are reused as write positions for the second pass.
                analogInCount = 0;
                analogOutCount = 0;
                digitalInCount = 0;
                digitalOutCount = 0;

                // Analog and digital numbers advance independently. Example: inputs Int, Bit, Real
                // on a link 0 with 2 analog and 5 digital signals get analog 2, digital 5 and
                // analog 3.
                int analogNr = Module.Links[0].Analog.Length;
                int digitalNr = Module.Links[0].Digital.Length;
                foreach (SignalInfo info in descriptor.Inputs)
                {
                    // Int gives a ranged signal with its default type; any other non-Bit type
                    // gives a scaled signal that takes the descriptor's data type.
                    if (info.dataType == IoDataType.Int)
                    {
                        TerminalRangedSignal signal = new TerminalRangedSignal(Module.Links[0], analogNr++, this);
                        signal.Name = info.Name;
                        AnalogIn[analogInCount++] = signal;
                    }
                    else if (info.dataType == IoDataType.Bit)
                    {
                        TerminalSignal signal = new TerminalSignal(Module.Links[0], digitalNr++, this);
                        signal.Name = info.Name;
                        DigitalIn[digitalInCount++] = signal;
                    }
                    else
                    {
                        TerminalScaledSignal signal = new TerminalScaledSignal(Module.Links[0], analogNr++, this);
                        signal.Name = info.Name;
                        signal.Type = info.dataType;
                        AnalogIn[analogInCount++] = signal;
                    }
                }

                // When logic mode is off, AnalogOut and DigitalOut keep their counted sizes, but
                // their entries stay null. The ToXml and LoadSignals output sections are skipped
                // in that mode.
                if (IoConfig.QualeliaLogicMode && descriptor.Outputs.Length > 0)
                {
                    // Outputs are numbered on link 1, continuing from its current array lengths.
                    int analogOutNr = Module.Links[1].Analog.Length;
                    int digitalOutNr = Module.Links[1].Digital.Length;
                    foreach (SignalInfo info in descriptor.Outputs)
                    {
                        if (info.dataType == IoDataType.Int)
                        {
                            TerminalRangedSignal signal = new TerminalRangedSignal(Module.Links[1], analogOutNr++, this);
                            signal.Name = info.Name;
                            signal.direction = LinkDirection.O;
                            AnalogOut[analogOutCount++] = signal;
                        }
                        else if (info.dataType == IoDataType.Bit)
                        {
                            TerminalSignal signal = new TerminalSignal(Module.Links[1], digitalOutNr++, this);
                            signal.Name = info.Name;
                            signal.direction = LinkDirection.O;
                            DigitalOut[digitalOutCount++] = signal;
                        }
                        else
                        {
                            TerminalScaledSignal signal = new TerminalScaledSignal(Module.Links[1], analogOutNr++, this);
                            signal.Type = info.dataType;
                            signal.Name = info.Name;
                            signal.direction = LinkDirection.O;
                            AnalogOut[analogOutCount++] = signal;
                        }
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Writes the terminal with its signals to xml
    /// </summary>
    /// <param name="doc">xml document</param>
    /// <param name="full">passed on to the signals</param>
    /// <returns>the terminal element</returns>
    public XmlElement ToXml(XmlDocument doc, bool full)
    {
        XmlElement terminal = doc.CreateElement("Terminal");
        // Empty sections are left out, so a terminal with no signals is written as just this
        // element and its TypeNr.
        terminal.SetAttribute("TypeNr", Descriptor.TypeNr);

        if (AnalogIn.Length > 0)
        {
            XmlElement element = doc.CreateElement("AnalogIn");
            terminal.AppendChild(element);
            foreach (ScaledSignal signal in AnalogIn)
                element.AppendChild(signal.CreateXmlElement(doc, full));
        }
        // Outputs are written only in logic mode, which matches the mode in which BuildSignals
        // fills them.
        if (IoConfig.QualeliaLogicMode && AnalogOut.Length > 0)
        {
            XmlElement element = doc.CreateElement("AnalogOut");
            terminal.AppendChild(element);
            foreach (ScaledSignal signal in AnalogOut)
                element.AppendChild(signal.CreateXmlElement(doc, full));
        }
        if (DigitalIn.Length > 0)
        {
            XmlElement element = doc.CreateElement("DigitalIn");
            terminal.AppendChild(element);
            foreach (TerminalSignal signal in DigitalIn)
                element.AppendChild(signal.CreateXmlElement(doc, full));
        }
        if (IoConfig.QualeliaLogicMode && DigitalOut.Length > 0)
        {
            XmlElement element = doc.CreateElement("DigitalOut");
            terminal.AppendChild(element);
            foreach (TerminalSignal signal in DigitalOut)
                element.AppendChild(signal.CreateXmlElement(doc, full));
        }
        return terminal;
    }

    /// <summary>
    /// Loads the signal settings from xml
    /// </summary>
    /// <param name="node">terminal node</param>
    /// <param name="version">passed on to the signals</param>
    /// <param name="import">passed on to the signals</param>
    public void LoadSignals(XmlNode node, int version, bool import)
    {
        // Signal elements are matched to array slots by position. A missing section leaves the
        // signals unchanged. More Signal elements than slots throws an IndexOutOfRangeException.
        // GetElementsByTagName searches all descendants of the section.
        if (AnalogIn.Length > 0)
        {
            XmlElement element = node.SelectSingleNode("child::AnalogIn") as XmlElement;
            if (element != null)
            {
                XmlNodeList signals = element.GetElementsByTagName("Signal");
                for (int i = 0; i < signals.Count; i++)
                    AnalogIn[i].LoadXml(signals.Item(i), version, import);
            }
        }
        // Output sections are read only in logic mode, the same condition used when writing them.
        if (IoConfig.QualeliaLogicMode && AnalogOut.Length > 0)
        {
            XmlElement element = node.SelectSingleNode("child::AnalogOut") as XmlElement;
            if (element != null)
            {
                XmlNodeList signals = element.GetElementsByTagName("Signal");
                for (int i = 0; i < signals.Count; i++)
                    AnalogOut[i].LoadXml(signals.Item(i), version, import);
            }
        }
        if (DigitalIn.Length > 0)
        {
            XmlElement element = node.SelectSingleNode("child::DigitalIn") as XmlElement;
            if (element != null)
            {
                XmlNodeList signals = element.GetElementsByTagName("Signal");
                for (int i = 0; i < signals.Count; i++)
                    DigitalIn[i].LoadXml(signals.Item(i), version, import);
            }
        }
        if (IoConfig.QualeliaLogicMode && DigitalOut.Length > 0)
        {
            XmlElement element = node.SelectSingleNode("child::DigitalOut") as XmlElement;
            if (element != null)
            {
                XmlNodeList signals = element.GetElementsByTagName("Signal");
                for (int i = 0; i < signals.Count; i++)
                    DigitalOut[i].LoadXml(signals.Item(i), version, import);
            }
        }
    }
}
