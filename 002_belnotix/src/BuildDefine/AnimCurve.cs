namespace BuildDefine
{
    /// <summary>
    /// The curve data an AnimCurveView carries; nothing here reads a member of it.
    /// </summary>
    public class AnimCurve
    {
    }
}
