/*
 * Describes one techno string interface of any supported kind in a single flat set of fields, of
 * which each interface type reads only a subset. The constructor fills defaults that depend on the
 * type. UseSameHardware compares only the fields that identify the physical resource.
 * IsInterfaceEqual also compares the fields that shape the data, such as terminator, serial line
 * settings, lengths and credentials. Both return false when the types differ. SaveToXml and
 * LoadFromXml write and read every field under an InterfaceConfig element, whatever the type, with
 * the OPC password encrypted and the custom field list nested inside.
 */
using System;
using System.Xml;

using System.Runtime.Serialization;
using qualelia.Utility;

namespace qualelia.IoConfiguration
{
    //Interface Config for the Techno

    [Serializable]
    public class CTechnostringInterfaceConfig : ISerializable
    {
        /// <summary>
        /// Passed to SerializationHelper only when serializing; the deserializing constructor does
        /// not hand it over.
        /// </summary>
        static readonly int Version = 2;

        public CTechnostringInterfaceConfig(TechnostringInterfaceType itfType)
        {
            // Default ports are 1500 for TCPIP, 1 for COM and 0 for every other type; they go
            // through the clamping PortNr setter.
            ItfType = itfType;
            if (itfType == TechnostringInterfaceType.TCPIP)
                PortNr = 1500;
            else if (itfType == TechnostringInterfaceType.COM)
                PortNr = 1;
            else
                PortNr = 0;
            // The serial, file and offset defaults are set for every type, even though only some
            // types read them.
            Baudrate = 9600;
            DataBits = 8;
            StopBits = CommBase.StopBits.one;
            Parity = CommBase.Parity.none;
            FileName = "c:\\dat\\techno.txt";
            DataOffset = 4096;		//for the RM
            CounterOffset = 8192;	//for the RM
            Terminator = 13; //13 -> CR; 10 -> LF
            CharacterSpacing = false;
            DataLength = 100;
            // Both nested settings objects are created for every type, because SaveToXml,
            // LoadFromXml and both comparison methods dereference them without a null check.
            OPCSettings = new COPCTechnoSettings();
            CustomSettings = new CustomTechnoSettings();
            BoardIndex = 0;
            SwapMode = 0;

            // Eip replaces the RM-oriented defaults, setting DataOffset to 0 and BoardIndex to 1,
            // after the common defaults above have been assigned.
            if (itfType == TechnostringInterfaceType.Eip)
            {
                DataOffset = 0;
                BoardIndex = 1;
            }

            Active = false;
            Address = "";
            AlternativeAddress = "";

            // SendSignal is persisted to XML only as its CompactNr.
            SendSignal = SignalId.Unassigned;
        }

        /// <summary>
        /// Decides which of the fields below are compared in UseSameHardware and IsInterfaceEqual.
        /// </summary>
        public TechnostringInterfaceType ItfType;

        private int portNr;
        /// <summary>
        /// Clamps to the range 0 to 65535: 70000 is stored as 65535 and -5 as 0. LoadFromXml
        /// assigns through this setter, so values read from a file are clamped too.
        /// </summary>
        public int PortNr
        {
            get { return portNr; }
            set { portNr = Math.Max(0, Math.Min(65535, value)); }
        }

        public int Baudrate;
        public int DataBits;
        public CommBase.StopBits StopBits;
        public CommBase.Parity Parity;

        public string FileName; //only text type

        public int DataOffset; //RM, ScramNet and Eip type

        public int CounterOffset; //only RM type
        /// <summary>
        /// Besides the OPC type, the Text branch of IsInterfaceEqual reads UserName and Password
        /// from here.
        /// </summary>
        public COPCTechnoSettings OPCSettings;
        public int BoardIndex;
        public int SwapMode; //only RM  and Scramnet type

        public CustomTechnoSettings CustomSettings; //only Custom

        public bool Active; //TCPIP type
        public string Address; //TCPIP and Qpanel type
        public string AlternativeAddress; //TCPIP type
        public SignalId SendSignal;
        public int Terminator;
        public bool CharacterSpacing;
        public int DataLength;


        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, typeof(CTechnostringInterfaceConfig), info, Version);
        }

        protected CTechnostringInterfaceConfig(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, typeof(CTechnostringInterfaceConfig), info);
        }


        public bool IsHardwareExclusive()
        {	//returns true if interface needs exclusively reserved hardware
            // RM, ScramNet, Eip and Custom can share their hardware. Simadyn_D, OPC and every type
            // not listed, such as COM, TCPIP, Text, TDC and QPanel, fall through to true.
            switch (ItfType)
            {
                case TechnostringInterfaceType.RM:
                case TechnostringInterfaceType.ScramNet:
                case TechnostringInterfaceType.Eip:
                case TechnostringInterfaceType.Custom:
                    return false;

                case TechnostringInterfaceType.Simadyn_D:
                case TechnostringInterfaceType.OPC:
                default:
                    return true;
            }
        }

        /// <summary>
        /// itf2 is dereferenced right away, so it must not be null. Only fields that select a port,
        /// board, file, server or address are compared here, not framing settings.
        /// </summary>
        public bool UseSameHardware(CTechnostringInterfaceConfig itf2)
        {
            // check if interface types don't differ
            if (ItfType != itf2.ItfType)
                return false;

            switch (ItfType)
            {
                case TechnostringInterfaceType.COM:
                    return (PortNr == itf2.PortNr);

                // Configs with different Active flags never share hardware. When Active, the two
                // addresses must also match; otherwise the port alone decides.
                case TechnostringInterfaceType.TCPIP:
                    if (Active != itf2.Active)
                        return false;

                    if (Active)
                    {
                        return (PortNr == itf2.PortNr &&
                            Address == itf2.Address &&
                            AlternativeAddress == itf2.AlternativeAddress);
                    }
                    return (PortNr == itf2.PortNr);

                case TechnostringInterfaceType.Text:
                    // File names are compared without regard to case, so "C:\DAT\TECHNO.TXT"
                    // matches the default file name.
                    return (string.Compare(FileName, itf2.FileName, true) == 0);

                case TechnostringInterfaceType.RM:
                    // A negative CounterOffset turns off the counter comparison. Both offsets must
                    // be on the same side of zero: 8192 against -1 returns false, while -1 against
                    // -5 compares only board and data offset.
                    if ((CounterOffset >= 0) && (itf2.CounterOffset >= 0))
                    {
                        return (BoardIndex == itf2.BoardIndex &&
                            DataOffset == itf2.DataOffset &&
                            CounterOffset == itf2.CounterOffset);
                    }
                    else if ((CounterOffset < 0) && (itf2.CounterOffset < 0))
                    {
                        return (BoardIndex == itf2.BoardIndex &&
                        DataOffset == itf2.DataOffset);
                    }
                    else
                        return false;

                case TechnostringInterfaceType.ScramNet:
                    return (DataOffset == itf2.DataOffset &&
                        BoardIndex == itf2.BoardIndex);

                // Simadyn_D and TDC are told apart only by BoardIndex.
                case TechnostringInterfaceType.Simadyn_D:
                case TechnostringInterfaceType.TDC:
                    return (BoardIndex == itf2.BoardIndex);

                case TechnostringInterfaceType.OPC:
                    // ComputerName was already normalized by its setter, so a config saved with
                    // "localhost" matches one that names this machine. The strings are compared
                    // case-sensitively.
                    return (OPCSettings.ComputerName == itf2.OPCSettings.ComputerName &&
                        OPCSettings.OPCServerId == itf2.OPCSettings.OPCServerId &&
                        OPCSettings.OPCItemTag == itf2.OPCSettings.OPCItemTag);

                case TechnostringInterfaceType.Eip:
                    return (DataOffset == itf2.DataOffset &&
                        BoardIndex == itf2.BoardIndex);

                case TechnostringInterfaceType.QPanel:
                    return (Address == itf2.Address);

                // Custom has no branch here, so two Custom configs never count as sharing
                // hardware.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Stricter than UseSameHardware: for most types it adds the terminator, lengths, swap mode
        /// or credentials to the resource fields. itf2 must not be null.
        /// </summary>
        public bool IsInterfaceEqual(CTechnostringInterfaceConfig itf2)
        {
            // check if interface types don't differ
            if (ItfType != itf2.ItfType)
                return false;

            switch (ItfType)
            {
                case TechnostringInterfaceType.COM:
                    // For COM every serial line parameter is compared, so a baud-rate change alone
                    // makes the interfaces unequal even though UseSameHardware still returns true.
                    return (PortNr == itf2.PortNr &&
                            CharacterSpacing == itf2.CharacterSpacing &&
                             DataBits == itf2.DataBits &&
                             StopBits == itf2.StopBits &&
                             Parity == itf2.Parity &&
                             Baudrate == itf2.Baudrate &&
                             Terminator == itf2.Terminator);

                case TechnostringInterfaceType.TCPIP:
                    // The branching on Active matches UseSameHardware, with the terminator added
                    // in both cases.
                    if (Active != itf2.Active)
                        return false;

                    if (Active)
                    {
                        return ((PortNr == itf2.PortNr) &&
                            (Address == itf2.Address) &&
                            (AlternativeAddress == itf2.AlternativeAddress) &&
                             Terminator == itf2.Terminator);
                    }
                    return ((PortNr == itf2.PortNr) &&
                             Terminator == itf2.Terminator);

                case TechnostringInterfaceType.Text:
                    // The file name is compared without regard to case; the terminator, character
                    // spacing and the OPC user name and password must match exactly.
                    return ((string.Compare(FileName, itf2.FileName, true) == 0) &&
                            (Terminator == itf2.Terminator) &&
                            (CharacterSpacing == itf2.CharacterSpacing) &&
                            (OPCSettings.UserName == itf2.OPCSettings.UserName) &&
                            (OPCSettings.Password == itf2.OPCSettings.Password));

                case TechnostringInterfaceType.RM:
                    // With counters on both sides, the counter offset, terminator and swap mode
                    // must match. With counters off on both sides, DataLength is compared instead.
                    if ((CounterOffset >= 0) && (itf2.CounterOffset >= 0))
                    {
                        return (BoardIndex == itf2.BoardIndex &&
                            DataOffset == itf2.DataOffset &&
                            CounterOffset == itf2.CounterOffset &&
                            Terminator == itf2.Terminator &&
                            SwapMode == itf2.SwapMode);
                    }
                    else if ((CounterOffset < 0) && (itf2.CounterOffset < 0))
                    {
                        //ignore counter offset and termination
                        return (BoardIndex == itf2.BoardIndex &&
                        DataOffset == itf2.DataOffset &&
                        DataLength == itf2.DataLength &&
                        SwapMode == itf2.SwapMode);
                    }
                    else
                        return false;

                case TechnostringInterfaceType.ScramNet:
                    // ScramNet and Eip compare the same resource fields as in UseSameHardware,
                    // plus DataLength; ScramNet also compares SwapMode.
                    return (BoardIndex == itf2.BoardIndex &&
                        DataOffset == itf2.DataOffset &&
                        DataLength == itf2.DataLength &&
                        SwapMode == itf2.SwapMode);

                case TechnostringInterfaceType.Simadyn_D:
                case TechnostringInterfaceType.TDC:
                    return (BoardIndex == itf2.BoardIndex &&
                        Terminator == itf2.Terminator);

                case TechnostringInterfaceType.OPC:
                    // The credential fields are added here, so a password change keeps
                    // UseSameHardware true but makes this method return false.
                    return (OPCSettings.ComputerName == itf2.OPCSettings.ComputerName &&
                        OPCSettings.OPCServerId == itf2.OPCSettings.OPCServerId &&
                        OPCSettings.OPCItemTag == itf2.OPCSettings.OPCItemTag &&
                        OPCSettings.UserName == itf2.OPCSettings.UserName &&
                        OPCSettings.DomainName == itf2.OPCSettings.DomainName &&
                        OPCSettings.Password == itf2.OPCSettings.Password);

                case TechnostringInterfaceType.Eip:
                    return (BoardIndex == itf2.BoardIndex &&
                        DataOffset == itf2.DataOffset &&
                        DataLength == itf2.DataLength);

                case TechnostringInterfaceType.Custom:
                    // Delegates to the ordered, field-by-field comparison of
                    // CustomTechnoSettings.IsEqual.
                    return CustomSettings.IsEqual(itf2.CustomSettings);

                case TechnostringInterfaceType.QPanel:
                    return (Address == itf2.Address);

                default:
                    return false;
            }
        }

        /// <summary>
        /// The element is created in doc but not appended; the caller must attach it where
        /// LoadFromXml will later look for an InterfaceConfig child. Enums are written as their int
        /// values.
        /// </summary>
        public XmlElement SaveToXml(XmlDocument doc)
        {

            //store the results in a node baseNode
            XmlElement interfaceNode = doc.CreateElement("InterfaceConfig");

            XmlHelper.AddElement(interfaceNode, "Terminator", Terminator);
            XmlHelper.AddElement(interfaceNode, "CharacterSpacing", CharacterSpacing);

            XmlHelper.AddElement(interfaceNode, "PortNr", PortNr);
            XmlHelper.AddElement(interfaceNode, "Baudrate", Baudrate);
            XmlHelper.AddElement(interfaceNode, "DataBits", DataBits);
            XmlHelper.AddElement(interfaceNode, "StopBits", (int)StopBits);
            XmlHelper.AddElement(interfaceNode, "Parity", (int)Parity);

            XmlHelper.AddElement(interfaceNode, "FileName", FileName);

            XmlHelper.AddElement(interfaceNode, "DataOffset", DataOffset);
            XmlHelper.AddElement(interfaceNode, "CounterOffset", CounterOffset);

            XmlHelper.AddElement(interfaceNode, "OPC.ComputerName", OPCSettings.ComputerName);
            XmlHelper.AddElement(interfaceNode, "OPC.OPCServerId", OPCSettings.OPCServerId);
            XmlHelper.AddElement(interfaceNode, "OPC.OPCItemTag", OPCSettings.OPCItemTag);
            XmlHelper.AddElement(interfaceNode, "OPC.UserName", OPCSettings.UserName);
            XmlHelper.AddElement(interfaceNode, "OPC.DomainName", OPCSettings.DomainName);
            // Encrypt here and Decrypt in LoadFromXml must stay paired, or a saved password cannot
            // be read back.
            XmlHelper.AddElement(interfaceNode, "OPC.Password", qualelia.Utility.Crypt.Encrypt(OPCSettings.Password));

            XmlHelper.AddElement(interfaceNode, "DataLength", DataLength);

            XmlHelper.AddElement(interfaceNode, "BoardIndex", BoardIndex);

            XmlHelper.AddElement(interfaceNode, "SwapMode", SwapMode);

            XmlHelper.AddElement(interfaceNode, "Active", Active);
            XmlHelper.AddElement(interfaceNode, "Address", Address);
            XmlHelper.AddElement(interfaceNode, "AlternativeAddress", AlternativeAddress);

            // SendSignal is written as its CompactNr and read back with LoadElementUInt64.
            XmlHelper.AddElement(interfaceNode, "SendSignal", SendSignal.CompactNr);

            //Save CustomTechnoSettings
            CustomSettings.SaveToXml(interfaceNode);
            // The custom field list was added as a child of interfaceNode, which is where
            // CustomSettings.LoadFromXml searches for it.
            return interfaceNode;
        }

        public void LoadFromXml(XmlNode node)
        {
            // node must be the parent of the InterfaceConfig element produced by SaveToXml, not
            // that element itself.
            XmlElement interfaceNode = node.SelectSingleNode("InterfaceConfig") as XmlElement;

            // Each current value is passed as the fallback, so a missing element leaves the
            // constructor default or earlier value in place.
            Terminator = XmlHelper.LoadElementInt(interfaceNode, "Terminator", Terminator);
            CharacterSpacing = XmlHelper.LoadElementBool(interfaceNode, "CharacterSpacing", CharacterSpacing);

            PortNr = XmlHelper.LoadElementInt(interfaceNode, "PortNr", PortNr);
            Baudrate = XmlHelper.LoadElementInt(interfaceNode, "Baudrate", Baudrate);
            DataBits = XmlHelper.LoadElementInt(interfaceNode, "DataBits", DataBits);
            StopBits = (CommBase.StopBits)XmlHelper.LoadElementInt(interfaceNode, "StopBits", (int)StopBits);
            Parity = (CommBase.Parity)XmlHelper.LoadElementInt(interfaceNode, "Parity", (int)Parity);

            FileName = XmlHelper.LoadElementString(interfaceNode, "FileName", FileName);

            DataOffset = XmlHelper.LoadElementInt(interfaceNode, "DataOffset", DataOffset);
            CounterOffset = XmlHelper.LoadElementInt(interfaceNode, "CounterOffset", CounterOffset);

            // Unlike the other fields, the OPC fields fall back to "". A missing computer name
            // then becomes the local machine name through the setter.
            OPCSettings.ComputerName = XmlHelper.LoadElementString(interfaceNode, "OPC.ComputerName", "");
            OPCSettings.OPCServerId = XmlHelper.LoadElementString(interfaceNode, "OPC.OPCServerId", "");
            OPCSettings.OPCItemTag = XmlHelper.LoadElementString(interfaceNode, "OPC.OPCItemTag", "");
            OPCSettings.UserName = XmlHelper.LoadElementString(interfaceNode, "OPC.UserName", "");
            OPCSettings.DomainName = XmlHelper.LoadElementString(interfaceNode, "OPC.DomainName", "");
            // Decrypt reverses the Encrypt applied in SaveToXml.
            OPCSettings.Password = qualelia.Utility.Crypt.Decrypt(XmlHelper.LoadElementString(interfaceNode, "OPC.Password", ""));

            DataLength = XmlHelper.LoadElementInt(interfaceNode, "DataLength", DataLength);

            BoardIndex = XmlHelper.LoadElementInt(interfaceNode, "BoardIndex", BoardIndex);

            SwapMode = XmlHelper.LoadElementInt(interfaceNode, "SwapMode", SwapMode);

            Active = XmlHelper.LoadElementBool(interfaceNode, "Active", Active);
            Address = XmlHelper.LoadElementString(interfaceNode, "Address", Address);
            AlternativeAddress = XmlHelper.LoadElementString(interfaceNode, "AlternativeAddress", AlternativeAddress);

            SendSignal.CompactNr = XmlHelper.LoadElementUInt64(interfaceNode, "SendSignal", SendSignal.CompactNr);

            //Load CustomTechnoSettings
            CustomSettings.LoadFromXml(interfaceNode);
        }
    }
}
