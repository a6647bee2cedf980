/*
 * The missing half of SubSignal2: the name of the Dig512 connector the bit belongs to.
 */
using System;

public partial class SubSignal2
{
    public virtual string ConnectorName
    {
        get
        {
            IDig512ConnectorProvider provider = ModuleLink != null ? ModuleLink.module as IDig512ConnectorProvider : null;
            if (provider == null)
                return string.Empty;
            CDig512Connector[] connectors = provider.GetConnectors();
            int nr = (int)signalId.SignalNr;
            return (connectors != null && nr < connectors.Length && connectors[nr] != null) ? connectors[nr].Name : string.Empty;
        }
    }
}
