/*
 * Holds a module's generated configuration text together with its IP address, configuration id and
 * connections. LocalIpAddress is not set by the constructor and stays 0 until it is assigned.
 */
using System;

    [Serializable]
    public class AnxConfiguration
    {
        public AnxConfiguration(string ipAddress, string ConfigurationFile, int ConfigNr, AnxConnection[] Connections)
        {
            IpAddress = ipAddress;
            this.ConfigurationFile = ConfigurationFile;
            this.ConfigurationId = ConfigNr;
            this.Connections = Connections;
        }

        public string IpAddress;

        public string ConfigurationFile;

        public int ConfigurationId;

        public Int32 LocalIpAddress;

        public AnxConnection[] Connections;
    }
