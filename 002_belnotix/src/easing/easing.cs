/*
 * Declares the easing delegate, which takes elapsed time, start value, total change and duration
 * and returns a float. It also names the curve families, each with In, Out and InOut variants.
 */
namespace easing {
    public delegate float EaseFunc(float time, float begin, float change, float duration);
    public enum EaseType {
        /// <summary>
        /// None is 0, the default value for an unset EaseType field.
        /// </summary>
        None,
        
        Linear_In,
        Linear_Out,
        Linear_InOut,
        
        Back_In,
        Back_Out,
        Back_InOut,
        
        Bounce_In,
        Bounce_Out,
        Bounce_InOut,
        
        Circ_In,
        Circ_Out,
        Circ_InOut,
        
        Cubic_In,
        Cubic_Out,
        Cubic_InOut,
        
        Expo_In,
        Expo_Out,
        Expo_InOut,
        
        Quad_In,
        Quad_Out,
        Quad_InOut,
        
        Quart_In,
        Quart_Out,
        Quart_InOut,
        
        Quint_In,
        Quint_Out,
        Quint_InOut,
        
        Sine_In,
        Sine_Out,
        Sine_InOut,
        
        Strong_In,
        Strong_Out,
        Strong_InOut
    }
}
