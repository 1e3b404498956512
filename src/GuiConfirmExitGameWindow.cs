using UnityEngine;

namespace Planetbase
{
    // Window shown when the user takes an action that exits the current game, such as switching to the title screen or the previous state.
    public class GuiConfirmExitGameWindow : GuiConfirmWindow
    {
        public GuiConfirmExitGameWindow(GuiDefinitions.Callback okCallback) : base(StringList.get("confirm_exit"), okCallback)
        {
        }

        public override void init()
        {
            // The game is paused on open and unpaused on destroy; base.destroy is not called here.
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
