// Stand-in for the game base plug-in: it only logs that it runs.
public class BaseMain : IGamePlugin
{
    public void Start()
    {
        UnityEngine.Debug.Log("GameBase: BaseMain.Start, the game base runs");
    }
}
