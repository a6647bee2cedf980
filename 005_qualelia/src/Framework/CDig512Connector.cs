/*
 * CDig512Connector: one of the 32 connectors of a Dig512 module, 16 of its digital signals.
 */
using System;

[Serializable]
public class CDig512Connector
{
    public const int SignalsPerConnector = 16;

    protected int index;
    protected string name;
    protected SignalBase[] signals;

    public CDig512Connector(int index, SignalBase[] digitals)
    {
        this.index = index;
        name = string.Empty;
        int first = index * SignalsPerConnector;
        int count = Math.Max(0, Math.Min(SignalsPerConnector, digitals.Length - first));
        signals = new SignalBase[count];
        Array.Copy(digitals, first, signals, 0, count);
    }

    public int ConnectorIndex
    {
        get { return index; }
    }

    public string Name
    {
        get { return name; }
        set { name = value ?? string.Empty; }
    }

    public SignalBase[] Signals
    {
        get { return signals; }
    }

    /// <summary>number of active signals on the connector</summary>
    public int Active
    {
        get
        {
            int n = 0;
            foreach (SignalBase s in signals)
                if (s.Active)
                    n++;
            return n;
        }
    }

    /// <summary>exchanges the connector's name with a settings serializer</summary>
    public virtual void ImportExport(bool bImport, SignalSerializer serializer)
    {
        serializer.Exchange(bImport, 1000 + index, ref name, name, 100);
    }
}
