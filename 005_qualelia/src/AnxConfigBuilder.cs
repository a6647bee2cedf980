/*
 * Collects signal lists, connections and produce data lines for a module and turns them into its
 * configuration. CloseDataBlock ends the current connection's message: it writes the pending data
 * line, adds open-data words until the length differs from every earlier connection, and stores
 * that length. Build then copies the signal lists into the module's first link. It creates an
 * AnxConfiguration that is enabled with the collected lines, or disabled when no lines were
 * written.
 */
using System;
using System.Collections.Generic;
using System.Text;

    public class AnxConfigBuilder
    {
        private AnxModule2 anxModule;
        private List<RegisterAnalogSignal> analogLinks;
        private List<RegisterDigitalSignal> digitalLinks;
        private List<AnxConnection> connections;
        private StringBuilder stringBuilder;

        string comment;
        int readPos;
        int writePos;
        private int dataNr;
        private int NrAddressesProduce;
        private int NrLocationsProduce;
        private int aktPosProduce;
        private int MsgLength;

        public AnxConfigBuilder(AnxModule2 device)
        {
            anxModule = device;
            analogLinks = new List<RegisterAnalogSignal>();
            digitalLinks = new List<RegisterDigitalSignal>();
            stringBuilder = new StringBuilder();
            connections = new List<AnxConnection>();
        }

        public void CloseDataBlock()
        {
            // Each pending produce location counts two bytes, so 3 locations add 6 to MsgLength.
            if (NrLocationsProduce > 0)
            {
                //End Message with open data
                MsgLength += NrLocationsProduce * 2;
                stringBuilder.AppendFormat(",,,Data{0},U16,{1},{2},{3}\r\n", dataNr++, NrLocationsProduce, NrAddressesProduce, aktPosProduce);
            }
            int NrOpenData = 0;
            bool OpenDataNewMsg = false;
            // Adds two-byte open-data words while any earlier connection has the same message
            // length. For example, a current length of 10 with earlier lengths 10 and 12 grows to
            // 12, then to 14, giving NrOpenData 2.
            do
            {
                if (OpenDataNewMsg == true)
                {
                    NrOpenData++;
                    MsgLength += 2;
                }
                OpenDataNewMsg = false;
                for (int i = 0; i < connections.Count - 1; i++)
                {
                    if (connections[i].MsgLength == MsgLength)
                    {
                        OpenDataNewMsg = true; // we have an empty Data-Block
                        break;
                    }
                }
            }
            while (OpenDataNewMsg == true);

            if (NrOpenData > 0)
            {
                stringBuilder.AppendFormat(",,,Data{0},U16,{1},{2},{3}\r\n", dataNr++, NrOpenData, 0, 0);
                if (dataNr >= 64)
                    throw new Exception(Localizer.GetString("AnxTooManyDataLines"));
            }

            // At least one connection is needed here, and the length found is stored on the last
            // one.
            connections[connections.Count - 1].MsgLength = (UInt32)MsgLength;
            if (MsgLength > 1400)
                throw new Exception(Localizer.GetString("AnxMessageTooLarge"));
        }

        public void Build()
        {
            anxModule.Links[0].Analog = analogLinks.ToArray();
            anxModule.Links[0].Digital = digitalLinks.ToArray();
            string configurationFile, ipAddress = anxModule.IpAddress;
            int currentId;

            // With no data lines written, the configuration is disabled and always uses id 1.
            if (stringBuilder.Length == 0)
            {
                configurationFile = BuildDisabled(ipAddress);
                currentId = 1;

            }
            else
            {
                // currentID is static, so each enabled build in the process takes the next id
                // after a random start below 20000000.
                currentId = currentID++;
                configurationFile = string.Format("configuration_id,{0},enable,\r\n" +
                      "module_ip,{1},,,,\r\n" +
                      ",produce,,,,\r\n" +
                      "{2}",
                       currentId,
                       anxModule.IpAddress,
                       stringBuilder.ToString());
            }
            anxModule.AnxConfig = new AnxConfiguration(anxModule.IpAddress, configurationFile, currentId, connections.ToArray());
        }

        public static string BuildDisabled(string moduleIP)
        {
            string configurationFile = string.Format("configuration_id,1,disable,\r\n" +
                                                   "module_ip,{0},,,,\r\n",
                                                   moduleIP);
            return configurationFile;
        }

        private static int currentID = new Random().Next(20000000);

        private UInt32 localIp;
        private bool TestIpAddress(string ipAddress)
        {
            string[] ipStrings = ipAddress.Split('.');
            if (ipStrings.Length != 4)
                return false;
            localIp = 0;
            for (int i = 0; i < 4; i++)
            {
                UInt32 value = 0;
                if (!UInt32.TryParse(ipStrings[i], out value))
                {
                    return false;
                }
                localIp |= (value << (i * 8));
            }
            return (localIp != 0);
        }
    }
