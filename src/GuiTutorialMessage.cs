/*
 * Shows a tutorial title and a scrolling message four icon sizes tall, with an OK button. The same
 * callback runs for OK and for cancel. Game time stays paused from init until destroy.
 */
using UnityEngine;

namespace Planetbase
{
	// Window to show an initial tutorial message.
	public class GuiTutorialMessage : GuiWindow
	{
		public GuiTutorialMessage(string title, string message, Texture2D icon, GuiDefinitions.Callback callback) : base(new GuiLabelItem(title, icon))
		{
			GuiScrollTextItem scrollItem = new GuiScrollTextItem(message);
			scrollItem.setHeight(GuiStyles.getIconSize() * 4.0f);
			mRootItem.addChild(scrollItem);
			mRootItem.addChild(new GuiButtonItem(StringList.get("ok"), callback));
			setOnCancelCallback(callback);
		}

		public override float getWidth()
		{
			return Screen.height * 0.5f;
		}

		public override void init()
		{
			Singleton<TimeManager>.getInstance().pause();
		}
		
		public override void destroy()
		{
			Singleton<TimeManager>.getInstance().unpause();
		}
	}
}
