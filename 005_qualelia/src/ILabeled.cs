using System.Runtime;
using System.Runtime.CompilerServices;

public interface ILabeled
{
    string Label { get; }
}
