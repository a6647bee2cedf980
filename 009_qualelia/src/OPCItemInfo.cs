/*
 * Records an OPC item as registered with a server: its ID, the handles on the client and server
 * side, an error code, its access rights and its canonical COM variant type. The one-argument
 * constructor sets only ItemID and leaves every other field at its default value.
 */
using System;
using System.Runtime.InteropServices;

namespace qualelia
{
    [Serializable]
    public class OPCItemInfo
    {
        public OPCItemInfo(string itemID)
        {
            ItemID = itemID;
        }

        public OPCItemInfo(string itemID, int clientHandle, int serverHandle,
            int errorCode, AccessFlags access, VarEnum canonicalDataType)
        {
            ItemID = itemID;
            ClientHandle = clientHandle;
            ServerHandle = serverHandle;
            ErrorCode = errorCode;
            AccessRights = access;
            CanonicalDataType = canonicalDataType;
        }

        public string ItemID;
        public int ClientHandle;
        public int ServerHandle;
        public int ErrorCode;
        public AccessFlags AccessRights;
        public VarEnum CanonicalDataType;
    }
}
