namespace Elf2D.Maths
{
	/// <summary>
	/// Maths helpers for the frame updates.
	/// </summary>
	public static class MathUtils
	{
		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
			{
				return min;
			}

			if (value > max)
			{
				return max;
			}

			return value;
		}

		/// <summary>
		/// Moves the value toward the target by at most maxStep, never past it.
		/// </summary>
		public static float ChangeTowards(float value, float target, float maxStep)
		{
			if (value < target)
			{
				return value + maxStep < target ? value + maxStep : target;
			}

			return value - maxStep > target ? value - maxStep : target;
		}

		/// <summary>
		/// Moves the vector toward the target by at most maxStep, never past it.
		/// </summary>
		public static Vector ChangeTowards(Vector value, Vector target, float maxStep)
		{
			Vector difference = target - value;
			float distance = difference.Length;
			if (distance <= maxStep)
			{
				return target;
			}

			return value + difference * (maxStep / distance);
		}

		/// <summary>
		/// Tells whether min &lt;= value &lt;= max, and maps the value from min..max to 0..1 (clamped to 0 below and 1 above).
		/// </summary>
		/// <param name="mapped">The value's place from min to max.</param>
		public static bool IsBetweanAndMap(float value, float min, float max, out float mapped)
		{
			mapped = Clamp((value - min) / (max - min), 0f, 1f);
			return value >= min && value <= max;
		}
	}
}
