using UnityEngine;

namespace Planetbase
{
	// Window to show the update notes after an update.
	public class GuiUpdateWindow : GuiWindow
	{
		public GuiUpdateWindow() : base(new GuiLabelItem("Updates"))
		{
			// Loads the notes from the Resources folder at "Text/update". The cast and .text
			// assume this asset exists.
			TextAsset text = (TextAsset)Resources.Load("Text/update");
			GuiScrollTextItem textItem = new GuiScrollTextItem(text.text);
			textItem.setHeight(Screen.height * 0.4f);
			mRootItem.addChild(textItem);
		}

		public override float getWidth()
		{
			return Screen.height * 0.75f;
		}
	}
}
