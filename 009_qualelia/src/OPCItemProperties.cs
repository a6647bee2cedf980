/*
 * Describes an OPC item as offered by a server: its ID, a description, its access rights, its
 * canonical COM variant type and an array length.
 */
using System;
using System.Runtime.InteropServices;

namespace qualelia
{
    [Serializable]
    public class OPCItemProperties
    {
        /// <summary>
        /// Passes -1 as ArrayLength to the full constructor.
        /// </summary>
        public OPCItemProperties(string itemID, string description, AccessFlags access, VarEnum dataType)
            : this(itemID, description, access, dataType, -1)
        { }

        public OPCItemProperties(string itemID, string description, AccessFlags access, VarEnum dataType,
            int arrayLength)
        {
            ItemID = itemID;
            AccessRights = access;
            CanonicalDataType = dataType;
            ArrayLength = arrayLength;
            Description = description;
        }

        public string ItemID;
        public AccessFlags AccessRights;
        public VarEnum CanonicalDataType;
        public int ArrayLength;
        public string Description;
    }
}
