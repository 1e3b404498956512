/*
 * Caches the colonist and bot counts as strings and refreshes them once a full second of time
 * steps has passed. The timer starts at zero, so the first update with a positive step fills both
 * strings, and the getters return null until then.
 */
namespace Planetbase
{
	public class GuiGeneralPanel
	{
		private float mTimeSinceUpdate;
		private string mColonistCountString;
		private string mBotCountString;

		public GuiGeneralPanel()
		{
		}

		public void update(float timeStep)
		{
			mTimeSinceUpdate -= timeStep;

			if (mTimeSinceUpdate < 0.0f)
			{
				mColonistCountString = Singleton<Colony>.getInstance().getColonistCount().ToString();
				mBotCountString = Character.getCountOfType<Bot>().ToString();

				mTimeSinceUpdate = 1.0f;
			}
		}

		public string getColonistCountString()
		{
			return mColonistCountString;
		}

		public string getBotCountString()
		{
			return mBotCountString;
		}
	}
}
