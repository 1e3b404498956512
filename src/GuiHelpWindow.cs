/*
 * Builds one help page from a HelpItem: a large title with its icon, an optional boxed scrolling
 * text, a grid of buttons linking to related help items, and a row with previous and home buttons.
 * Every button is a GuiHelpLinkItem that hands its item id to helpCallback, which does the
 * navigation. Game time is paused from init until destroy, and the window is exclusive.
 */
namespace Planetbase
{
    using System.Collections.Generic;
    using UnityEngine;

    // Window showing information about the game itself and specific features within the game.
    // Help contains information about tips&tricks, the game in general and individual modules, specializations and other in-game features.
    // Each item, however, is simply a block of text and a bunch of linked items.
    public class GuiHelpWindow : GuiWindow
    {
        /// <summary>
        /// Height of the text block, counted in icon-size units.
        /// </summary>
        private const int LinesPerItemText = 6;
        private const int ButtonsPerRowInGroup = 3;
        /// <summary>
        /// Id of the root help page, which the home button targets.
        /// </summary>
        private const string HelpId = "help";

        private HelpItem mHelpItem;

        public GuiHelpWindow(HelpItem helpItem, GuiDefinitions.Callback helpCallback, string previousItem = null) : base(new GuiLabelItem(StringList.get("help"), ResourceList.StaticIcons.Help))
        {
            mHelpItem = helpItem;
            GuiLabelItem titleItem = new GuiLabelItem(helpItem.getTitle(), helpItem.getIcon());
            titleItem.setFontSize(FontSize.Large);
            titleItem.setHeight(GuiStyles.getIconSizeMedium());
            mRootItem.addChild(titleItem);

            // Basic item description
            if (helpItem.getText() != null)
            {
                GuiScrollTextItem textItem = new GuiScrollTextItem(helpItem.getText());
                textItem.setHeight(GuiStyles.getIconSize() * LinesPerItemText);
                textItem.setBoxed(true);
                mRootItem.addChild(textItem);
            }

            // Items and structures linked to this one.
            IEnumerable<string> links = helpItem.getLinks();
            // An item with no links gets no links section at all.
            if (links != null)
            {
                GuiLabelItem linksItem = new GuiLabelItem(helpItem.getLinksTitle());
                // A null links title still creates the label, because it is the parent of the link
                // rows, but gives it zero height.
                if (helpItem.getLinksTitle() == null)
                {
                    linksItem.setHeight(0);
                }
                mRootItem.addChild(linksItem);

                GuiRowItem currentRowItem = new GuiRowItem(ButtonsPerRowInGroup);
                linksItem.addChild(currentRowItem);
                // Links are packed three to a row; as soon as a row holds three, a new row is
                // started for the following links.
                foreach (string id in links)
                {
                    HelpItem linkedHelpItem = Singleton<HelpManager>.getInstance().findItem(id);
                    // Ids with no matching help item are logged and skipped, so they take no slot
                    // in a row.
                    if (linkedHelpItem != null)
                    {
                        currentRowItem.addChild(new GuiHelpLinkItem(linkedHelpItem.getTitle(), linkedHelpItem.getIcon(), helpCallback, id));
                        if (currentRowItem.getChildren().Count >= ButtonsPerRowInGroup)
                        {
                            currentRowItem = new GuiRowItem(ButtonsPerRowInGroup);
                            linksItem.addChild(currentRowItem);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Could not find help item: " + id);
                    }
                }
            }

            GuiRowItem buttonRow = new GuiRowItem(ButtonsPerRowInGroup);
            mRootItem.addChild(buttonRow);
            // previousItem is the id to go back to; without it, no previous button is shown.
            if (previousItem != null)
            {
                buttonRow.addChild(new GuiHelpLinkItem(StringList.get("previous"), ResourceList.StaticIcons.Back, helpCallback, previousItem));
            }

            // The home button is left out when this page is already the root page.
            if (helpItem.getId() != HelpId)
            {
                buttonRow.addChild(new GuiHelpLinkItem(StringList.get("home"), ResourceList.StaticIcons.Help, helpCallback, HelpId));
            }
        }

        public override float getWidth()
        {
            return 0.9f * Screen.height;
        }

        /// <summary>
        /// Lets callers tell which help page is open.
        /// </summary>
        public string getHelpItemId()
        {
            return mHelpItem.getId();
        }

        public override void init()
        {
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
