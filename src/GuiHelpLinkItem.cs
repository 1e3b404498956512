namespace Planetbase
{
    using UnityEngine;

    // Item that is displayed when the user asks for help on something.
    public class GuiHelpLinkItem : GuiWindowItem
    {
        // member vars
        private string mText;
        private string mHelpItemId;
        private Texture2D mIcon;
        private GuiDefinitions.Callback mHelpCallback;

        // Constructs this instance.
        //
        // Parameters:
        //  text: Text to show
        //  icon: Icon to show.
        //  helpCallback: Callback to invoke when the item is clicked; helper to show when the link is clicked.
        //  helpItemId: ID of the item to show.
        public GuiHelpLinkItem(string text, Texture2D icon, GuiDefinitions.Callback helpCallback, string helpItemId)
        {
            mText = text;
            mHelpCallback = helpCallback;
            mHelpItemId = helpItemId;
            mIcon = icon;
        }

        // Gets the text shown in this item.
        //
        // Returns: the help item text
        public string getText()
        {
            return mText;
        }

        // Invokes the help callback to show the item.
        public void invokeHelpCallback()
        {
            // The stored item id is passed to the callback, which is expected to open that item.
            mHelpCallback(mHelpItemId);
        }

        // Gets the icon of this item.
        //
        // Returns: the help item icon
        public Texture2D getIcon()
        {
            return mIcon;
        }
    };
}
