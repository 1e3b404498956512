using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Draws the histories a GuiChartItem shows as lines on one texture spanning the chart, all on
	/// a shared vertical scale from the lowest value (or 0) to the highest. The texture is made
	/// again only when the chart size changes; destroy frees it.
	/// </summary>
	public class GuiChartItemRenderer
	{
		/// <summary>
		/// Colours for the histories that are neither a resource nor a specialization, in the
		/// order of the chart data.
		/// </summary>
		private static readonly Color[] Palette = { Color.white, Color.cyan, Color.magenta, Color.yellow, Color.red, Color.green, Color.blue, Color.gray };

		private Texture2D mTexture;
		private Color[] mClearPixels;

		public void render(GuiRenderer renderer, GuiWindow window, GuiChartItem item, float x, float y)
		{
			Rect rect = new Rect(x, y, window.getWidth() - (x - window.getX()) - GuiStyles.getIconMargin(), item.getHeight());
			int width = Mathf.Max((int)rect.width, 2);
			int height = Mathf.Max((int)rect.height, 2);
			if (mTexture == null || mTexture.width != width || mTexture.height != height)
			{
				destroy();
				mTexture = new Texture2D(width, height);
				mClearPixels = new Color[width * height];
			}
			mTexture.SetPixels(mClearPixels);

			int min = 0;
			int max = 1;
			foreach (KeyValuePair<string, CountHistory> entry in item.getData())
			{
				if (item.isStatEnabled(entry.Key))
				{
					foreach (int value in entry.Value.getValues())
					{
						min = Mathf.Min(min, value);
						max = Mathf.Max(max, value);
					}
				}
			}

			int index = 0;
			foreach (KeyValuePair<string, CountHistory> entry in item.getData())
			{
				if (item.isStatEnabled(entry.Key))
				{
					drawHistory(entry.Value, getColor(entry.Key, index), min, max);
				}
				++index;
			}
			mTexture.Apply();
			GUI.DrawTexture(rect, mTexture);
		}

		public void destroy()
		{
			if (mTexture != null)
			{
				Object.Destroy(mTexture);
				mTexture = null;
			}
		}

		/// <summary>
		/// A full backlog of samples spans the width, oldest on the left, so a young history fills
		/// only the left part; each segment between two samples is drawn two pixels thick. Texture
		/// rows count up from the bottom.
		/// </summary>
		private void drawHistory(CountHistory history, Color color, int min, int max)
		{
			List<int> values = history.getValues();
			float stepX = (mTexture.width - 1) / (float)Mathf.Max(history.getBacklog() - 1, 1);
			float scaleY = (mTexture.height - 2) / (float)(max - min);
			for (int i = 1; i < values.Count; ++i)
			{
				float x0 = (i - 1) * stepX;
				float y0 = (values[i - 1] - min) * scaleY;
				float x1 = i * stepX;
				float y1 = (values[i] - min) * scaleY;
				int steps = Mathf.Max(Mathf.CeilToInt(Mathf.Max(Mathf.Abs(x1 - x0), Mathf.Abs(y1 - y0))), 1);
				for (int step = 0; step <= steps; ++step)
				{
					int px = (int)Mathf.Lerp(x0, x1, step / (float)steps);
					int py = (int)Mathf.Lerp(y0, y1, step / (float)steps);
					mTexture.SetPixel(px, py, color);
					mTexture.SetPixel(px, py + 1, color);
				}
			}
		}

		/// <summary>
		/// Resources use their stats colour and specializations their own colour; the other
		/// histories take a palette colour by their position in the chart data.
		/// </summary>
		private static Color getColor(string name, int index)
		{
			ResourceType resourceType = TypeList<ResourceType, ResourceTypeList>.find(name);
			if (resourceType != null)
			{
				return resourceType.getStatsColor();
			}
			Specialization specialization = TypeList<Specialization, SpecializationList>.find(name);
			if (specialization != null)
			{
				return specialization.getColor();
			}
			return Palette[index % Palette.Length];
		}
	}
}
