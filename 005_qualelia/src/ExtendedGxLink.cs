using System;
using System.Windows.Forms;

[Serializable()]
public class ExtendedGxLink : ComponentBase
{
    public override Int32 GetValue(bool flag)
    {
        return base.GetValue(flag);
    }
}
