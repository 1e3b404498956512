/*
 * A prompt with a title and a double-height instruction line; it has no confirm item, so the only
 * action set here is the cancel callback.
 */
namespace Planetbase
{
    public class GuiKeyInputDialog : GuiWindow
    {
        public GuiKeyInputDialog(GuiDefinitions.Callback cancelCallback) : base(new GuiLabelItem(StringList.get("input_action_title")))
        {
            GuiLabelItem textItem = new GuiLabelItem(StringList.get("input_action_text"));
            textItem.setHeight(textItem.getHeight() * 2.0f);
            setOnCancelCallback(cancelCallback);
            mRootItem.addChild(textItem);
        }
    }
}
