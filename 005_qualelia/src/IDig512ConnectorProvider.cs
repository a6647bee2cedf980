/*
 * Contract for any object that supplies an array of CDig512Connector instances.
 */
using qualelia.IoConfiguration;
using System.Runtime;
using System.Runtime.CompilerServices;

public interface IDig512ConnectorProvider
{
    CDig512Connector[] GetConnectors();
}
