/*
 * Comparer that can be used wherever a non-generic IComparer is expected.
 */
using LPBObjectDBAccessLib;
using System.Collections;

internal partial class DefaultComparer : IComparer
{
	public DefaultComparer()
	{
	}
}
