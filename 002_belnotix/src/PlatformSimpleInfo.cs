/// <summary>
/// Holds a name, a report URL and two further URL strings.
/// </summary>
public class PlatformSimpleInfo
{
	public string name;

	public string report_url;

	public string url;

	public string url2;
}
