/// <summary>
/// Draws scene GUI for a SceneGuiNode through the IHandles drawing interface it is given.
/// </summary>
public interface ISceneGuiDrawer
{
	void OnSceneGUI(SceneGuiNode node, IHandles handles);
}
