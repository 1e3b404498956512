/*
 * Keeps a sorted list of ResourceInfo entries for showing resource totals. Totals are refreshed on
 * every update, while the usable counts are recomputed only periodically. After update, callers
 * read the entries by index, along with the column count and vertical offset given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Planetbase
{
	public class GuiResourcePanel
	{
		private const float UsableUpdatePeriod = 1.421f;
		private List<ResourceInfo> mResourceInfos = new List<ResourceInfo>();
		private float mYOffset;
		private int mColumns;
		private float mTimeSinceLastUsableUpdate;
		private ResourceAmounts mUsableAmounts;
		public GuiResourcePanel(int columns, float yOffset)
		{
			this.mYOffset = yOffset;
			this.mColumns = columns;
		}
		public void update(float timeStep)
		{
			ResourceAmounts totalAmounts = Resource.getTotalAmounts();
			this.mTimeSinceLastUsableUpdate += timeStep;
			// Usable counts are computed on the first update, then again once more than 1.421
			// seconds have built up, so between those times they can lag behind the totals.
			if (this.mUsableAmounts == null || this.mTimeSinceLastUsableUpdate > 1.421f)
			{
				this.mTimeSinceLastUsableUpdate = 0f;
				this.mUsableAmounts = Resource.calculateUsableCounts();
			}
			int count = totalAmounts.getCount();
			// When the count matches, existing entries are reused by index and reassigned;
			// otherwise the list is rebuilt. Because the list is sorted afterwards, index i can
			// hold a different type on each call.
			if (this.mResourceInfos.Count == count)
			{
				for (int i = 0; i < count; i++)
				{
					ResourceAmount amount = totalAmounts.getAmount(i);
					int usableAmount = this.mUsableAmounts.getAmount(amount.getResourceType());
					this.mResourceInfos[i].setAmount(amount.getResourceType(), amount.getAmount(), usableAmount);
				}
			}
			else
			{
				this.mResourceInfos.Clear();
				for (int j = 0; j < count; j++)
				{
					ResourceAmount amount = totalAmounts.getAmount(j);
					int usableAmount = this.mUsableAmounts.getAmount(amount.getResourceType());
					this.mResourceInfos.Add(new ResourceInfo(amount.getResourceType(), amount.getAmount(), usableAmount));
				}
			}
			this.mResourceInfos.Sort(new ResourceInfoComparer());
		}
		public ResourceInfo getResourceInfo(int i)
		{
			return this.mResourceInfos[i];
		}
		public int getResourceInfoCount()
		{
			return this.mResourceInfos.Count;
		}
		public float getYOffset()
		{
			return this.mYOffset;
		}
		public int getColumns()
		{
			return this.mColumns;
		}
	}
}
