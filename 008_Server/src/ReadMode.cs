/*
 * Read access modes; Unspecified is 0, the default of an unset field.
 */
using System;

internal enum ReadMode
{
	Random = 2,
	Sequential = 1,
	Unspecified = 0
}
