using System;

namespace qualelia
{
	/// <summary>An engineering project to load and the reporter of the load's progress.</summary>
	[Serializable]
	public class XPactLoadProjectArgs
	{
		public object Project;
		public IXPactProgressReporter Progress;
	}
}
