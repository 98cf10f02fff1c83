/// <summary>
/// A node that an ISceneGuiDrawer draws; nothing here reads a member of it.
/// </summary>
public class SceneGuiNode
{
}
