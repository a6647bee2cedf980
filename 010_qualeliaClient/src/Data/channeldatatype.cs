/*
 * Integer codes for channel value kinds, with LogicDataTypesOffset set apart at 1000.
 */
using System;
namespace qualelia.Client.Data
{
    public enum ChannelDataType
    {
        Float = 0,
        Bool = 1,
        String = 2,
        Vector = 3,
        Camera = 4,

        LogicDataTypesOffset = 1000
    }
}
