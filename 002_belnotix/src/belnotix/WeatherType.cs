/*
 * Lists weather kinds; COUNT follows the last one and equals five.
 */
namespace belnotix
{
	public enum WeatherType
	{
		Sunny,
		Cloudy,
		Rain,
		Snow,
		ThunderRain,
		COUNT,
	}
}
