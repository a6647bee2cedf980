/*
 * Enumerates message cycle-time settings as explicit numeric codes, some written in hex, and
 * converts them for display through FobFastModeConverter.
 */
using System.ComponentModel;

[TypeConverter(typeof(FobFastModeConverter))]
public enum MessageCycleTime
{
    FobFMode = 0,
    Msg05_50usec = 5,
    Msg06_100usec = 6,
    Msg07_200usec = 7,
    Msg08_400usec = 8,
    Msg09_800usec = 9,
    Msg15_100usec = 0x15,
    Msg16_200usec = 0x16,
    Msg17_400usec = 0x17,
    Msg18_800usec = 0x18,
    Msg19_1600usec = 0x19
}
