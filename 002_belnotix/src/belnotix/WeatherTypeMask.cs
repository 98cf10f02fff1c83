/*
 * Gives each weather kind one bit, shifted by its WeatherType index.
 */
namespace belnotix
{
	public enum WeatherTypeMask
	{
		Sunny = 1 << 0,
		Cloudy = 1 << 1,
		Rain = 1 << 2,
		Snow = 1 << 3,
		ThunderRain = 1 << 4,
	}
}
