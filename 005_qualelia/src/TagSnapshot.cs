/*
 * Serializable holder pairing an address text with an active flag and a float value.
 */
using System;

[Serializable]
public class TagSnapshot
{
	public TagSnapshot()
	{
	}

	public bool Active;

	public string Address;

	public float Value;
}
