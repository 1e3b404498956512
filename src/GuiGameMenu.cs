namespace Planetbase
{
    // Shows game menu options.
    public class GuiGameMenu : GuiWindow
    {
        public GuiGameMenu() : base(new GuiLabelItem(StringList.get("game_menu")))
        {
        }

        // Adds a button to the menu that will execute the specified callback.
        // Parameters:
        //  key: Key for the locale string to use for text.
        //  callback: Callback for the item.
        //  enabled: Whether the button is enabled.
        public void addButton(string key, GuiDefinitions.Callback callback, bool enabled = true)
        {
            // The button uses the title font.
            GuiButtonItem item = new GuiButtonItem(StringList.get(key), callback, FontType.Title);
            item.setEnabled(enabled);
            mRootItem.addChild(item);
        }
        
        public override void onCancel()
        {
            // This only delegates to the base behaviour.
            base.onCancel();
        }

        public override void init()
        {
            // This pause is matched by the unpause in destroy.
            Singleton<TimeManager>.getInstance().pause();
        }

        public override void destroy()
        {
            Singleton<TimeManager>.getInstance().unpause();
        }

        public override Exclusivity getExclusivity()
        {
            return Exclusivity.Exclusive;
        }
    };
}
