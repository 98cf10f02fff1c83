/// <summary>
/// Holds one static GameLoaderControl, created on first use of MM and shared everywhere.
/// </summary>
public class MM
{
	public static GameLoaderControl game_loader = new GameLoaderControl();
}
