using System;
using System.Collections.Generic;
using System.Reflection;

[Serializable]
[DefaultMember("Item")]
public class ModuleList : List<ModuleBase> {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="capacity">initial capacity</param>
    public ModuleList(int capacity)
        : base(capacity) {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public ModuleList() {
    }

    /// <summary>
    /// determines the index of a module by its module number
    /// </summary>
    /// <param name="module">module number</param>
    /// <returns>index</returns>
    /// <returns>if index not occuring, the complement of first greater element</returns>
    public int FindModuleIndex(int module) {
        int cur_i, low_i, high_i;
        int result;
        if (Count == 0) {
            result = -1;
        }
        else {

            cur_i = 0;
            low_i = 0;
            high_i = Count - 1;
            do {
                cur_i = (low_i + high_i) / 2;
                int cmp = module - this[cur_i].ModuleNr;
                if (cmp == 0) {
                    return cur_i;
                }
                else {
                    if (cmp < 0)
                        high_i = cur_i - 1;
                    else
                        low_i = cur_i + 1;
                }
            } while (low_i <= high_i);

            result = ~low_i;
        }

        return result;
    }

    /// <summary>
    /// is there a module of a type that needs a licence (one that a dongle without licences does not license)
    /// </summary>
    public bool HasLicensedModules() {
        DongleInfo noLicence = new DongleInfo();
        return Exists(m => !noLicence.IsDeviceLicensed(m.Type));
    }
}
