/*
 * rgbToHsl takes lightness from the midpoint of the extreme channels and hue from whichever
 * channel is largest; hslToRgb rebuilds each channel through hueToRgb at the hue shifted by +1/3
 * for red, 0 for green and -1/3 for blue.
 */
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Conversions between RGB colours and HSL vectors (x hue, y saturation, z lightness), all in
	/// the 0..1 range. Hues outside it wrap around.
	/// </summary>
	public static class ColorUtil
	{
		public static Vector3 rgbToHsl (Color color)
		{
			float max = Mathf.Max (color.r, Mathf.Max (color.g, color.b));
			float min = Mathf.Min (color.r, Mathf.Min (color.g, color.b));
			float lightness = (max + min) * 0.5f;
			if (max == min)
				return new Vector3 (0f, 0f, lightness);

			float delta = max - min;
			float saturation = lightness > 0.5f ? delta / (2f - max - min) : delta / (max + min);
			float hue;
			// When red is largest and green is below blue, the offset of 6 keeps the hue positive:
			// (1, 0, 0.5) gives (0 - 0.5) / 1 + 6 = 5.5, so the hue is 5.5 / 6 ≈ 0.92.
			if (max == color.r)
				hue = (color.g - color.b) / delta + (color.g < color.b ? 6f : 0f);
			else if (max == color.g)
				hue = (color.b - color.r) / delta + 2f;
			else
				hue = (color.r - color.g) / delta + 4f;
			return new Vector3 (hue / 6f, saturation, lightness);
		}

		public static Color hslToRgb (Vector3 hsl)
		{
			if (hsl.y == 0f)
				return new Color (hsl.z, hsl.z, hsl.z);

			float q = hsl.z < 0.5f ? hsl.z * (1f + hsl.y) : hsl.z + hsl.y - hsl.z * hsl.y;
			float p = 2f * hsl.z - q;
			return new Color (hueToRgb (p, q, hsl.x + 1f / 3f), hueToRgb (p, q, hsl.x), hueToRgb (p, q, hsl.x - 1f / 3f));
		}

		private static float hueToRgb (float p, float q, float t)
		{
			// Wraps t into 0..1, so red's 0.9 + 1/3 becomes 0.23 and blue's -1/3 becomes 2/3.
			t -= Mathf.Floor (t);
			if (t < 1f / 6f)
				return p + (q - p) * 6f * t;
			if (t < 0.5f)
				return q;
			if (t < 2f / 3f)
				return p + (q - p) * (2f / 3f - t) * 6f;
			return p;
		}
	}
}
