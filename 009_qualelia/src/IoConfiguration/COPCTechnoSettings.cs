/*
 * Holds the settings for reaching an OPC item: computer, server ID, item tag and the credentials
 * used to connect. Binary serialization in both directions is passed to SerializationHelper with
 * this class's type. The ComputerName setter replaces null, empty or "localhost" in any letter
 * case with the local machine name, so the stored value always names a concrete host.
 */
using System;
using System.Runtime.Serialization;

namespace qualelia.IoConfiguration
{
    [Serializable]
    public class COPCTechnoSettings : ISerializable
    {
        public COPCTechnoSettings()
        {
            // Assigning "" through the property stores Environment.MachineName, so a new instance
            // already targets the local computer.
            ComputerName = "";
            OPCServerId = "";
            OPCItemTag = "";
            UserName = "";
            DomainName = "";
            Password = "";
        }

        protected string computerName;
        public string ComputerName
        {
            get { return computerName; }
            set
            {
                // The comparison ignores case, so "LOCALHOST" and "LocalHost" also become the
                // machine name. This lets two configs written either way compare equal in
                // CTechnostringInterfaceConfig.
                if (value == null || value == "" || string.Compare(value, "localhost", true) == 0)
                    computerName = System.Environment.MachineName;
                else
                    computerName = value;
            }
        }

        public string OPCServerId;
        public string OPCItemTag;
        public string UserName;
        public string DomainName;
        public string Password;

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, typeof(COPCTechnoSettings), info);
        }

        protected COPCTechnoSettings(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, typeof(COPCTechnoSettings), info);
        }
    }
}
