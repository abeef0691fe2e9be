/// <summary>
/// Pairs an id with its current string value, with no behaviour.
/// </summary>
internal class ctgStringCache {

	public string id;
	public string currentValue;

	public ctgStringCache ()
	{
	}
}
