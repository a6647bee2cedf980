using System.Reflection;

// sets unique versions
[assembly: AssemblyVersion("6.24.6.0")]

// sets file versions, if applicable
[assembly: AssemblyFileVersion("6.24.6.0")]
