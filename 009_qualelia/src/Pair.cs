/*
 * Holds two values of any two types in public, writable fields, with an empty constructor.
 */
using System;

namespace qualelia.Utility
{
	/// <summary>Two values travelling together.</summary>
	[Serializable]
	public class Pair<A, B>
	{
		public A First;
		public B Second;

		public Pair()
		{
		}

		public Pair(A first, B second)
		{
			First = first;
			Second = second;
		}
	}
}
