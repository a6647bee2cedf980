/// <summary>
/// Pairs an index with a name and value; NameEquals compares names ordinally and case-sensitively.
/// </summary>
internal class NamedIndex
{
	public string name;
	public int index;
	public string value;
	public NamedIndex(int index, string name) {
		this.name = name;
		this.index = index;
	}
	public bool NameEquals(NamedIndex other) {
		bool result = ((string.Compare(name, other.name) == 0) ? true : false);
		return result;
	}
}
