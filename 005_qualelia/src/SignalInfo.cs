using System;
using System.Xml;
using qualelia.Logging;
using qualelia.Utility;

[Serializable]
public class SignalInfo
{
    /// <summary>
    /// Name of the bit or word
    /// </summary>
    public string Name;

    /// <summary>
    /// IoDataType of the bit or word, defaults to Int
    /// </summary>
    public IoDataType dataType;

    /// <summary>
    /// Constructor from XmlNode
    /// </summary>
    /// <param name="fndp">the xml node</param>
    public SignalInfo(XmlNode fndp)
    {
        Name = XmlHelper.LoadElementString(fndp, "Name");
        dataType = (IoDataType) XmlHelper.LoadElementInt(fndp, "DataType", (int) IoDataType.Int);
    }
}
