/*
 * Builds a colony statistics window and rebuilds it from scratch on every update call. updateUi
 * clears the root and shows the challenge name, or else the colony name with its location. It then
 * fills four sections: welfare and prestige indicators, human counts by kind and specialization,
 * bot counts by specialization, and a grid of resource totals.
 */
using UnityEngine;

namespace Planetbase
{
	public class GuiStatsWindow : GuiWindow
	{
		public GuiStatsWindow() : base(new GuiLabelItem(StringList.get("stats"), ResourceList.StaticIcons.Stats))
		{
			mHelpId = "stats";

			updateUi();
		}

		/// <summary>
		/// Each call recreates every item, so the counts shown always match the current colony.
		/// </summary>
		public override void update()
		{
			updateUi();
		}

		private void updateUi()
		{
			GuiSectionItem statusSection = new GuiSectionItem(StringList.get("overall_status"));
			GuiSectionItem humansSection = new GuiSectionItem(StringList.get("humans"));
			GuiSectionItem botsSection = new GuiSectionItem(StringList.get("bots"));
			GuiSectionItem resourcesSection = new GuiSectionItem(StringList.get("resources"));

			// Clearing first keeps repeated rebuilds from stacking duplicate items.
			mRootItem.clear();

			Colony colony = Singleton<Colony>.getInstance();
			Challenge challenge = Singleton<ChallengeManager>.getInstance().getCurrentChallenge();
			// A running challenge replaces the colony name and location in the heading.
			string colonyName = challenge != null ? challenge.getName() : colony.getName() + " - " + Util.getLocationString(colony.getLatitude(), colony.getLongitude());
			mRootItem.addChild(new GuiLabelItem(colonyName));

			mRootItem.addChild(statusSection);
			mRootItem.addChild(humansSection);
			mRootItem.addChild(botsSection);
			mRootItem.addChild(resourcesSection);

			Indicator welfareIndicator = Singleton<Colony>.getInstance().getWelfareIndicator();
			Indicator prestigeIndicator = Singleton<Colony>.getInstance().getPrestigeIndicator();
			GuiIndicatorItem welfareIndicatorItem = new GuiIndicatorItem(welfareIndicator);
			welfareIndicatorItem.setHeight(GuiStyles.getIconSizeMedium());
			GuiIndicatorItem prestigeIndicatorItem = new GuiIndicatorItem(prestigeIndicator);
			prestigeIndicatorItem.setHeight(GuiStyles.getIconSizeMedium());

			statusSection.addChild(welfareIndicatorItem);
			statusSection.addChild(prestigeIndicatorItem);

			// First humans row.
			{
				// Rows hold up to five items. This first humans row uses two of them.
				GuiRowItem row = new GuiRowItem(5);
				humansSection.addChild(row);
				row.addChild(new GuiLabelItem(Character.getCountOfType<Colonist>().ToString(), ResourceList.StaticIcons.Male, StringList.get("colonists")));
				row.addChild(new GuiLabelItem(Character.getCountOfType<Guest>().ToString(), ResourceList.StaticIcons.Visitor, StringList.get("visitors")));
			}

			// Second humans row.
			{
				GuiRowItem row = new GuiRowItem(5);
				humansSection.addChild(row);
				addSpecializationItem(TypeList<Specialization, SpecializationList>.find<Worker>(), row);
				addSpecializationItem(TypeList<Specialization, SpecializationList>.find<Biologist>(), row);
				addSpecializationItem(TypeList<Specialization, SpecializationList>.find<Engineer>(), row);
				addSpecializationItem(TypeList<Specialization, SpecializationList>.find<Medic>(), row);
				addSpecializationItem(TypeList<Specialization, SpecializationList>.find<Guard>(), row);
			}

			// First bots row.
			{
				GuiRowItem row = new GuiRowItem(5);
				botsSection.addChild(row);
				row.addChild(new GuiLabelItem(Character.getCountOfType<Bot>().ToString(), ResourceList.StaticIcons.Bot, StringList.get("bots")));
				addSpecializationItem(TypeList<Specialization, SpecializationList>.find<Carrier>(), row);
				addSpecializationItem(TypeList<Specialization, SpecializationList>.find<Constructor>(), row);
				addSpecializationItem(TypeList<Specialization, SpecializationList>.find<Driller>(), row);
			}

			// Counts labels in the current resource row. It resets to zero each time a new row
			// starts.
			int currentPerRow = 0;
			int perRow = 4;

			// First resources row.
			{
				GuiRowItem row = new GuiRowItem(perRow);
				resourcesSection.addChild(row);
				ResourceAmounts totalResourceAmounts = Resource.getTotalAmounts();
				ResourceAmounts usableAmounts = Resource.calculateUsableCounts();

				foreach (ResourceType resourceType in TypeList<ResourceType, ResourceTypeList>.get())
				{
					int totalCount = totalResourceAmounts.getAmount(resourceType);
					int usableCount = usableAmounts.getAmount(resourceType);

					string guiText = totalCount.ToString();
					string tooltip = resourceType.getName() + ": " + totalCount.ToString();

					// Usable counts appear in brackets only for resource types with ResourceType.EFlags.Used, and
					// only when they differ from the total.
					if (totalCount != usableCount && resourceType.hasFlag(ResourceType.EFlags.Used))
					{
						// With a total of 12 and 9 usable, the label reads "12 (9)" and the
						// tooltip switches to the usable-resource string.
						guiText += " (" + usableCount + ")";
						tooltip = StringList.get("tooltip_resource_usable", resourceType.getName(), totalCount.ToString(), usableCount.ToString());
					}

					row.addChild(new GuiLabelItem(guiText, resourceType.getIcon(), tooltip));

					++currentPerRow;
					// A new row starts after every fourth resource. When the number of resource
					// types is a multiple of four, the last row stays empty.
					if (currentPerRow >= perRow)
					{
						row = new GuiRowItem(perRow);
						resourcesSection.addChild(row);
						currentPerRow = 0;
					}
				}
			}
		}

		public override float getWidth()
		{
			return Screen.height * 0.7f;
		}

		/// <summary>
		/// Shows the count of a specialization, with the armed count in brackets only when above
		/// zero. For example, 6 guards with 2 armed shows "6 (2)", and the armed label and count
		/// are added to the plural-name tooltip.
		/// </summary>
		private void addSpecializationItem(Specialization specialization, GuiWindowItem parentItem)
		{
			int armedCount = Character.getArmedCount(specialization);
			string guiText = Character.getCountOfSpecialization(specialization).ToString();
			string tooltip = specialization.getNamePlural();

			if (armedCount > 0)
			{
				guiText += " (" + armedCount + ")";
				tooltip += " (" + StringList.get("tooltip_armed") + ": " + armedCount + ")";
			}

			parentItem.addChild(new GuiLabelItem(guiText, specialization.getIcon(), tooltip));
		}
	}
}
