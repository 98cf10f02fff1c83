/// <summary>
/// Formats a current and maximum progress pair into display text.
/// </summary>
public delegate string ProgressFormater(float cur, float max);
