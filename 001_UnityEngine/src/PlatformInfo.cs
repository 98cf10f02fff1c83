/*
 * A plain data holder of per-platform strings (identifiers, service URLs, version bounds and raw
 * configuration text) with no behavior of its own.
 */
using System.Collections.Generic;

public class PlatformInfo
{
	public string product_id;

	public string name;

	public string res_url;

	public string res_ip;

	public string servlist_url;

	public string account_login_url;

	public string role_url;

	public string report_url;

	public string plist_url;

	public string appstore_url;

	public string homepage;

	public string oldest_version;

	public string default_version;

	public string login_url_ftm;

	public string report_url_ftm;

	public string config_str;

	/// <summary>
	/// Starts null, since no initializer creates the dictionary.
	/// </summary>
	public Dictionary<string, string> config;

	public float config_time;
}
