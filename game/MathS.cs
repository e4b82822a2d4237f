/// <summary>
/// Float helpers.
/// </summary>
public static class MathS
{
	public static float LerpUnclamped(float a, float b, float t)
	{
		return a + (b - a) * t;
	}

	public static float Abs(float f)
	{
		return f < 0 ? -f : f;
	}

	public static float Clamp(float value, float min, float max)
	{
		return value < min ? min : (value > max ? max : value);
	}
}
