using UnityEngine;

public static class Misc
{
    /// <summary>
    /// The curve's value at time; without a curve, 0 when default_zero is set, else 1.
    /// </summary>
    public static float EvaluateEx(AnimationCurve curve, float time, bool default_zero)
    {
        if (curve == null)
            return default_zero ? 0 : 1;
        return curve.Evaluate(time);
    }
}
