using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Maps a tag name to a pair of strings (type and device name)
/// for quick lookup.
/// </summary>
internal class StringPairMap : Dictionary<string, string[]>
{
    /// <summary>
    /// Constructor. Read all variables from the project database
    /// and save them for quick lookup.
    /// </summary>
    public StringPairMap(ProjectDbAccess config)
    {
        ResultSet devicetags = config.GetVariables();
        if (devicetags.MoveNext())
        {
            do
            {
                string  tagname;        // name of the tag
                string  devicetype;     // type
                string  devicename;     // name
                string[]    tagentry;   // array of names

                tagname = devicetags.GetString(0);
                devicetype = devicetags.GetString(3);
                devicename = devicetags.GetString(14).Trim();

                tagentry = new string[] { devicetype, devicename };
                this.Add(tagname, tagentry);

            } while (devicetags.MoveNext());
        }
    }

    /// <summary>
    /// Lookup a tag name to return its type and its device name.
    /// If the name does not exist, a pair of empty strings is returned
    /// to avoid null references to the caller.
    /// </summary>
    public string[] GetPair(string name)
    {
        string[]    result = null;
        if (this.TryGetValue(name, out result))
        {
            return result;
        }
        else
        {
            return new string[] { "", "" };
        }
    }
}
