// The rest of DefaultComparer: the default order of the values compared.
using System.Collections;

internal partial class DefaultComparer
{
	public virtual int Compare(object x, object y)
	{
		return Comparer.Default.Compare(x, y);
	}
}
