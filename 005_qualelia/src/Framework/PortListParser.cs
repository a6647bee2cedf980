/*
 * PortListParser: reads a list of TCP/UDP ports such as "5000, 5002-5004" (separators ',' ';' or
 * blanks, ranges with '-') and gives the ports or the driver's binary form (16-bit ports, low
 * byte first).
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public static class PortListParser
{
    public static List<ushort> ToPortList(string text)
    {
        List<ushort> ports = new List<ushort>();
        if (string.IsNullOrEmpty(text))
            return ports;
        foreach (string part in text.Split(new char[] { ',', ';', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int dash = part.IndexOf('-');
            ushort first = ushort.Parse(dash < 0 ? part : part.Substring(0, dash), CultureInfo.InvariantCulture);
            ushort last = dash < 0 ? first : ushort.Parse(part.Substring(dash + 1), CultureInfo.InvariantCulture);
            if (first == 0 || last < first)
                throw new FormatException(Localizer.GetString("InvalidPortList"));
            for (int p = first; p <= last; p++)
                ports.Add((ushort)p);
        }
        return ports;
    }

    public static byte[] Parse(string text)
    {
        List<ushort> ports = ToPortList(text);
        byte[] data = new byte[ports.Count * 2];
        for (int i = 0; i < ports.Count; i++)
        {
            data[2 * i] = (byte)(ports[i] & 0xFF);
            data[2 * i + 1] = (byte)(ports[i] >> 8);
        }
        return data;
    }
}
