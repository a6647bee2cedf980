using System.Collections.Generic;

internal partial class ModuleComparer : IComparer<ModuleBase>
{
}
