/*
 * Describes one connection by its index and its destination and source addresses.
 * AnxConfigBuilder.CloseDataBlock fills in MsgLength for the last connection.
 */
using System;

    [Serializable]
    public class AnxConnection
    {
        public AnxConnection(int index, uint destIpAddress, uint sourceIpAddress)
        {
            Index = index;
            DestIpAddress = destIpAddress;
            SourceIpAddress = sourceIpAddress;
        }

        public int Index;
        public UInt32 DestIpAddress;
        public UInt32 SourceIpAddress;
        public UInt32 MsgLength;
    };
