/// <summary>
/// 按设计分辨率 1280x720 缩放界面尺寸.
/// </summary>
public static class GUIScale
{
    const float DESIGN_WIDTH = 1280;
    const float DESIGN_HEIGHT = 720;
    static float _scale = 1;

    /// <summary>
    /// The smaller of the two ratios, so a design-sized layout fits the screen.
    /// </summary>
    public static void UpdateScale(int width, int height)
    {
        _scale = System.Math.Min(width / DESIGN_WIDTH, height / DESIGN_HEIGHT);
    }

    public static int Scale(int size)
    {
        return (int)(size * _scale);
    }
}
