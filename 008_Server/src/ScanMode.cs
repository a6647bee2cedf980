/*
 * Scan modes; Idle is 0 and Unknown is the only negative value.
 */
using System;

internal enum ScanMode
{
	Continuous = 2,
	Single = 1,
	Idle = 0,
	Unknown = -1
}
