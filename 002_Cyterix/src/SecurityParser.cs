/// <summary>
/// Internal class whose only member is an empty constructor.
/// </summary>
internal class SecurityParser
{
	public SecurityParser () { }
}
