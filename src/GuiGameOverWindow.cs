namespace Planetbase
{
    using UnityEngine;

    // Window is shown when the game is over because the player lost by running
    // out of colonists. The player cannot continue after the window is shown.
    public class GuiGameOverWindow : GuiWindow
    {
        // Constructs this instance.
        // Constructs the items shown in the window itself.
        //
        // Parameters:
        //  callback: Callback to invoke when the user acknowledges the window (clicks "ok").
        //  title: Title to show on the dialog.
        //  text: Text to show on the dialog.
        public GuiGameOverWindow(GuiDefinitions.Callback callback, string title, string text) : base(new GuiLabelItem(title))
        {
            // The layout matches the challenge-over window, but offers only a single acknowledge
            // button.
            GuiScrollTextItem textItem = new GuiScrollTextItem(text);
            textItem.setHeight(GuiStyles.getIconSize() * 4);
            mRootItem.addChild(textItem);
            mRootItem.addChild(new GuiButtonItem(StringList.get("ok"), callback));
            // Cancelling the window runs the same callback as pressing ok.
            setOnCancelCallback(callback);

            // Pause the game. It will never unpause, but the colonists are gone, so that doesn't matter.
            Singleton<TimeManager>.getInstance().pause();
        }

        public override float getWidth()
        {
            return 0.5f * Screen.height;
        }

        public override void destroy()
        {
            // Closing this window always returns to the title screen, so the unpause only restores
            // the time state before the game is left.
            base.destroy();

            // Unpause the game
            Singleton<TimeManager>.getInstance().unpause();

            // Switch back to the title screen.
            GameManager.getInstance().setGameStateTitle();
        }

        public override GuiWindow.Exclusivity getExclusivity()
        {
            return GuiWindow.Exclusivity.Exclusive;
        }
    };
}
