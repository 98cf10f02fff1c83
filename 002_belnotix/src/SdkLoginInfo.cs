/// <summary>
/// Carries an account and a token as two public strings.
/// </summary>
public class SdkLoginInfo
{
	public string account;

	public string token;
}
