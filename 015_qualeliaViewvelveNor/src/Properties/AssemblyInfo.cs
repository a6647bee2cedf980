using System.Runtime.CompilerServices;

// the shared test project drives the view's internal classes
[assembly: InternalsVisibleTo("qualelia.Tests")]
