/*
 * Feeds a scrolling ticker of resource amounts and base statistics. While visible, each update
 * advances an offset, drops the front item each time the offset passes 10, and appends at most one
 * new item until 13 are queued. gatherItem cycles through the resource types, then colonists,
 * bots, power storage and water storage. GuiTickerItem wraps each entry as a GUIContent with text,
 * icon and tooltip.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

namespace Planetbase
{
	public class GuiTickerItem
	{
		private GUIContent mContent;
		public GuiTickerItem(ResourceType resourceType, int amount)
		{
			this.mContent = new GUIContent();
			int evolution = Singleton<StatsCollector>.getInstance().getEvolution(resourceType.GetType());
			StringBuilder stringBuilder = new StringBuilder();
			string text = amount.ToString();
			// The text shows the amount plus a signed change from StatsCollector: amount 40 with
			// evolution -3 gives "40 (-3)", evolution 5 gives "40 (+5)", and zero gives just "40".
			// The tooltip uses the resource name the same way.
			if (evolution < 0)
			{
				stringBuilder.AppendFormat("{0} ({1})", resourceType.getName(), evolution);
				text = string.Concat(new object[]
				{
					text,
					" (",
					evolution,
					")"
				});
			}
			else if (evolution > 0)
			{
				stringBuilder.AppendFormat("{0} (+{1})", resourceType.getName(), evolution);
				text = string.Concat(new object[]
				{
					text,
					" (+",
					evolution,
					")"
				});
			}
			else
			{
				stringBuilder.Append(resourceType.getName());
			}
			this.mContent.tooltip = stringBuilder.ToString();
			this.mContent.text = text;
			this.mContent.image = resourceType.getIcon();
		}
		public GuiTickerItem(string text, Texture2D texture, string tooltip = null)
		{
			this.mContent = new GUIContent(text, texture, tooltip);
		}
		public GUIContent getContent()
		{
			return this.mContent;
		}
	}
	public class GuiTicker
	{
		private const int MaxItems = 13;
		private List<GuiTickerItem> mItems = new List<GuiTickerItem>();
		private float mMaxOffset = 10f;
		private int mLastItem;
		private float mOffset;
		private bool mVisible;
		public GuiTicker()
		{
		}
		public void update(float timeStep)
		{
			if (this.mVisible)
			{
				// The maximum offset is 15% of the screen height, recomputed on each update.
				this.mMaxOffset = Screen.height * 0.15f;
				// At 2.5 per second the offset passes 10 after about 4 seconds, and then the
				// oldest item is dropped.
				this.mOffset += timeStep * 2.5f;
				if (this.mOffset > 10f)
				{
					this.mOffset = 0f;
					if (this.mItems.Count > 0)
					{
						this.mItems.RemoveAt(0);
					}
				}
				if (this.mItems.Count < 13)
				{
					this.gatherItem();
				}
			}
		}
		public void setVisible(bool visible)
		{
			this.mVisible = visible;
		}
		public bool isVisible()
		{
			return this.mVisible;
		}
		private void gatherItem()
		{
			ResourceAmounts totalAmounts = Resource.getTotalAmounts();
			int count = totalAmounts.getCount();
			// mLastItem steps past the resource indices. With 3 resource types, values 0–2 give
			// resources, 3 colonists, 4 bots, 5 power storage and 6 water storage. It is then
			// reset to 0 and incremented, so the next cycle continues from 1.
			if (count == this.mLastItem)
			{
				this.mItems.Add(new GuiTickerItem(Character.getCountOfType<Colonist>().ToString(), ResourceList.StaticIcons.Male, StringList.get("colonist")));
			}
			else if (count + 1 == this.mLastItem)
			{
				this.mItems.Add(new GuiTickerItem(Character.getCountOfType<Bot>().ToString(), ResourceList.StaticIcons.Bot, StringList.get("bot")));
			}
			else if (count + 2 == this.mLastItem)
			{
				this.mItems.Add(new GuiTickerItem(Module.getOverallPowerStorage().ToString(), ResourceList.StaticIcons.PowerStorage, StringList.get("power_storage")));
			}
			else if (count + 3 == this.mLastItem)
			{
				this.mItems.Add(new GuiTickerItem(Module.getOverallWaterStorage().ToString(), ResourceList.StaticIcons.Water, StringList.get("water_storage")));
				this.mLastItem = 0;
			}
			else if (count > 0)
			{
				// The modulo keeps the index within the current resource count.
				ResourceAmount amount = totalAmounts.getAmount(this.mLastItem % count);
				this.mItems.Add(new GuiTickerItem(amount.getResourceType(), amount.getAmount()));
			}
			this.mLastItem++;
		}
		public GuiTickerItem getItem(int i)
		{
			return this.mItems[i];
		}
		public int getItemCount()
		{
			return this.mItems.Count;
		}
		public float getMaxOffset()
		{
			return this.mMaxOffset;
		}
		public float getOffset()
		{
			// Scales the offset, which runs from 0 to just over 10 before it resets, to roughly
			// 0–1.
			return this.mOffset * 0.1f;
		}
	}
}
