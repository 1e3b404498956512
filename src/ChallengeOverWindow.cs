namespace Planetbase
{
    using UnityEngine;

    // Window that's shown when the player is reaching the limit of a challenge by
    // either running out of resources, colonists or survival time.
    public class ChallengeOverWindow : GuiWindow
    {
        // Flag for whether the player chose to quit the challenge.
        private bool mQuit;

        // Constructs this instance.
        // Constructs the items shown in the window itself.
        //
        // Parameters:
        //  callback: Callback to invoke when the user wants to stop viewing the dialog and continue with the challenge.
        //  title: Title to show on the dialog.
        //  text: Text to show on the dialog.
        public ChallengeOverWindow(GuiDefinitions.Callback callback, string title, string text) : base(new GuiLabelItem(title))
        {
            // The text box is four icon heights tall, and longer text scrolls inside it.
            GuiScrollTextItem textItem = new GuiScrollTextItem(text);
            textItem.setHeight(GuiStyles.getIconSize() * 4);
            mRootItem.addChild(textItem);
            mRootItem.addChild(new GuiButtonItem(StringList.get("challenge_continue"), callback));
            mRootItem.addChild(new GuiButtonItem(StringList.get("challenge_quit"), quitCallback));
            // Cancelling the window behaves the same as pressing continue.
            setOnCancelCallback(callback);

            // Pause the game.
            Singleton<TimeManager>.getInstance().pause();
        }

        // Sets the width of this window.
        //
        // Returns: the width.
        public override float getWidth()
        {
            // The width is derived from screen height; at a screen height of 1080 the window is
            // 540 wide.
            return 0.5f * Screen.height;
        }

        // Callback for the "quit" option.
        //
        // Parameters:
        //  parameter: Unused.
        public void quitCallback(object parameter)
        {
            // The flag is set before the cancel callback runs, because destroy, which may run as
            // part of closing, reads it to decide whether to go back to the title screen.
            mQuit = true;
            getOnCancelCallback()(null);
        }

        // Destroys this dialog.
        public override void destroy()
        {
            // The game is unpaused in all cases, which balances the pause made in the constructor.
            base.destroy();

            // Unpause the game
            Singleton<TimeManager>.getInstance().unpause();

            // Switch back to the title screen.
            if (mQuit)
            {
                GameManager.getInstance().setGameStateTitle();
            }
        }

        public override GuiWindow.Exclusivity getExclusivity()
        {
            return GuiWindow.Exclusivity.Exclusive;
        }
    };
}
