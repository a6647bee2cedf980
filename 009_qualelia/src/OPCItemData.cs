/*
 * Holds one value an OPC server reported for an item: the client handle identifying it, the value
 * object and an error code.
 */
using System;

namespace qualelia
{
    [Serializable]
    public struct OPCItemData
    {
        public OPCItemData(int clientHandle, Object dataValue, int errorCode)
        {
            ClientHandle = clientHandle;
            DataValue = dataValue;
            ErrorCode = errorCode;
        }

        public int ClientHandle;
        public Object DataValue;
        public int ErrorCode;
    }
}
