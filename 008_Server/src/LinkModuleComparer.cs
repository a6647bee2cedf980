/*
 * Orders channel objects by the module number of their linked module, for non-generic sorts such
 * as ArrayList.Sort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using qualelia;

using qualeliaHW;
using qualelia.IoConfiguration;

/// <summary>IComparer class for sorting according to module id</summary>
class LinkModuleComparer : IComparer 
{
    public int Compare(Object x, Object y)
	{
		AnalogChannel2 xLink = x as AnalogChannel2;
        AnalogChannel2 yLink = y as AnalogChannel2;

        // Subtraction gives the sign of the order. For example, module 3 against module 5 gives
        // -2, so lower module numbers sort first.
        return xLink.ModuleLink.module.ModuleNr - yLink.ModuleLink.module.ModuleNr;
    }
}
