using System;
using System.Windows.Forms;
using System.Xml;
using qualelia;
using qualelia.Logging;
using qualelia.Utility;

[Serializable]
public class TerminalDescriptor : IComparable
{
    public SignalKind Type;
    public string TypeNr;
    public string Description;
    public int nrInputs;
    public int nrOutputs;
    public IoSize Size;
    public SignalInfo[] Inputs;
    public SignalInfo[] Outputs;

    /// <summary>
    /// Constructor from XmlNode
    /// </summary>
    /// <param name="ioDirection"></param>
    /// <param name="node"></param>
    public TerminalDescriptor(int ioDirection, XmlNode node)
    {
        XmlNodeList fndpList;
        SignalInfo bit;
        XmlElement inputNode = null;
        fndpList = null;
        bit = null;
        XmlElement outputNode = null;
        XmlNodeList fndpListOut = null;
        SignalInfo bitOut = null;

        Type = (SignalKind) ioDirection;
        TypeNr = XmlHelper.LoadElementString(node, "TypeNr");

        Description = XmlHelper.LoadElementString(node, "Description");
        if (Type != SignalKind.Complex)
        {
            nrInputs = XmlHelper.LoadElementInt(node, "Inputs", 0);
            nrOutputs = XmlHelper.LoadElementInt(node, "Outputs", 0);
            switch (Type)
            {
                case SignalKind.Digital:
                    Size.digitalIn = (float) ((float) nrInputs*0.125);
                    Size.digitalOut = (float) ((float) nrOutputs*0.125);
                    break;
                case SignalKind.Analog:
                    Size.analogIn = nrInputs*2;
                    Size.analogOut = nrOutputs*2;
                    break;
            }
        }
        else
        {
            inputNode = node.SelectSingleNode("child::Inputs") as XmlElement;
            if (inputNode != null)
            {
                fndpList = inputNode.GetElementsByTagName("Input");
                nrInputs = fndpList.Count;
                Inputs = new SignalInfo[fndpList.Count];
                for (int i = 0; i < fndpList.Count; i++)
                {
                    bit = new SignalInfo(fndpList.Item(i));
                    Inputs[i] = bit;
                    if (bit.dataType == IoDataType.Bit)
                        Size.digitalIn = (float) (Size.digitalIn + 0.125);
                    else
                        Size.analogIn = Size.analogIn + SignalBase.Incr[(int) bit.dataType];
                }
            }
            else
            {
                nrInputs = 0;
                Inputs = new SignalInfo[0];
            }

            outputNode = node.SelectSingleNode("child::Outputs") as XmlElement;
            if (outputNode != null)
            {
                fndpListOut = outputNode.GetElementsByTagName("Output");
                nrOutputs = fndpListOut.Count;
                Outputs = new SignalInfo[fndpListOut.Count];
                for (int i = 0; i < fndpListOut.Count; i++)
                {
                    bitOut = new SignalInfo(fndpListOut.Item(i));
                    Outputs[i] = bitOut;
                    if (bitOut.dataType == IoDataType.Bit)
                        Size.digitalOut = (float) (Size.digitalOut + 0.125);
                    else
                        Size.analogOut = Size.analogOut + SignalBase.Incr[(int) bitOut.dataType];
                }
            }
            else
            {
                nrOutputs = 0;
                Outputs = new SignalInfo[0];
            }
        }
    }

    /// <summary>
    /// Compares by type number
    /// </summary>
    /// <param name="other">other descriptor</param>
    /// <returns>comparison result of the type numbers</returns>
    public virtual int CompareTo(object other)
    {
        TerminalDescriptor descriptor = other as TerminalDescriptor;
        if (descriptor == null)
            return 1;
        return TypeNr.CompareTo(descriptor.TypeNr);
    }
}
