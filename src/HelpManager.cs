/*
 * Loads the in-game help database from the Xml/help resource into HelpItem objects keyed by id,
 * resolving each entry's title, text and icon through StringList and default naming rules. After
 * all items load, each item's text is scanned for other items' titles, which Util.smartHighlight
 * marks and which are recorded as links. Other code looks items up with findItem, which returns
 * null for unknown ids, and destroy releases the icon textures.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// Class describing an item in the database of in-game help.
    /// <see cref="HelpManager"/>
    /// </summary>
    public class HelpItem
    {
        private string mId;
        private string mTitle;
        private string mText;
        private string mLinksTitle;
        private Texture2D mIcon;
        private List<string> mLinks;

        /// <summary>
        /// Folders are searched in this order for the icon, and the first one that holds it wins.
        /// </summary>
        private string[] IconFolders =
        {
            "Modules",
            "Help",
            "Misc",
            "Characters",
            "Specializations",
            "Resources",
            "Components",
            "Indicators",
            "Ships",
            "Conditions",
            "Techs"
        };

        public HelpItem(string id, string title, string text = null, string icon = null)
        {
            mId = id;
            mTitle = title;
            mText = text;

            if (mText != null)
            {
                mText = mText.Trim();
            }

            // "(recipe_list)" is replaced with the recipe description of the component type found
            // by a partial match on the item id; if none is found, the placeholder stays in the
            // text.
            if (mText != null && mText.Contains("(recipe_list)"))
            {
                ComponentType componentType = TypeList<ComponentType, ComponentTypeList>.findPartial(id);

                if (componentType != null)
                {
                    string recipeDescription = componentType.getRecipeDescription();
                    mText = mText.Replace("(recipe_list)", recipeDescription);
                }
            }

            if (icon != null && mIcon == null)
            {
                for (int i = 0; i < IconFolders.Length; ++i)
                {
                    if (ResourceUtil.iconExists(IconFolders[i] + "/" + icon))
                    {
                        mIcon = ResourceUtil.loadIconColor(IconFolders[i] + "/" + icon);
                        mIcon.name = "Help " + icon;
                        break;
                    }
                }

                if (mIcon == null)
                {
                    // A missing icon only logs a warning; the item is still created with a null
                    // icon.
                    Debug.LogWarning("Could not load icon for help item: " + icon);
                }
            }
        }

        public void destroy()
        {
            UnityEngine.Object.Destroy(mIcon);
        }

        public void setLinksTitle(string linksTitle)
        {
            mLinksTitle = linksTitle;
        }

        /// <summary>
        /// Gets the help item id.
        /// </summary>
        public string getId()
        {
            return mId;
        }

        /// <summary>
        /// Gets the help item title.
        /// </summary>
        public string getTitle()
        {
            return mTitle;
        }

        /// <summary>
        /// Gets the help item text.
        /// </summary>
        public string getText()
        {
            return mText;
        }

        /// <summary>
        /// Adds a link (to a different help entry) for the help item.
        /// </summary>
        public void addLink(string link)
        {
            if (mLinks == null)
            {
                mLinks = new List<string>();
            }
            mLinks.Add(link);
        }

        /// <summary>
        /// Gets the icon to display alongside the help item's title and text.
        /// </summary>
        public Texture2D getIcon()
        {
            return mIcon;
        }

        public string getLinksTitle()
        {
            return mLinksTitle;
        }

        /// <summary>
        /// Returns null, not an empty sequence, when no links were ever added, so callers must
        /// check.
        /// </summary>
        public IEnumerable<string> getLinks()
        {
            if (mLinks != null)
            {
                return mLinks;
            }
            return null;
        }

        public void highlight(List<HelpItem> allHelpItems)
        {
            if (mText != null)
            {
                var separators = Util.Separators;
                // The text is split once, before the loop, so every title is matched against the
                // original words even after earlier highlights have rewritten mText.
                string[] parts = mText.Split(separators);
                foreach (HelpItem helpItem in allHelpItems)
                {
                    bool replaced = false;
                    // smartHighlight may rewrite mText and reports whether this title matched; the
                    // left operand is always false here, so replaced is just that result.
                    replaced = replaced || Util.smartHighlight(ref mText, parts, helpItem.getTitle());

                    if (replaced)
                    {
                        string id = helpItem.getId();
                        // A matched title becomes a link unless it is already linked, is this item
                        // itself, or is the "help" item.
                        if (mLinks == null || !mLinks.Contains(id))
                        {
                            if (id != mId && id != "help")
                            {
                                addLink(id);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// In-game help manager.
    /// </summary>
    /// <seealso cref="HelpItem"/>
    public class HelpManager : Singleton<HelpManager>
    {
        private Dictionary<string, HelpItem> mItems;

        public HelpManager()
        {
            // All items are parsed and highlighted in the constructor, so the cost is paid once
            // when the singleton is built.
            load();
        }

        private void load()
        {
            PerformanceTimer performanceTimer = new PerformanceTimer();
            performanceTimer.start();
            TextAsset textAsset = (TextAsset) Resources.Load("Xml/help");
            XmlDocument xmlDocument = new XmlDocument();
            // A null resolver stops the parser from fetching external resources such as DTDs while
            // loading.
            xmlDocument.XmlResolver = null;

            xmlDocument.LoadXml(textAsset.text);
            mItems = new Dictionary<string, HelpItem>();

            XmlNode rootNode = xmlDocument.FirstChild;
            // Only elements named "item" directly under the first node become help items.
            foreach (XmlNode node in rootNode.ChildNodes)
            {
                if (node.Name == "item")
                {
                    XmlElement element = node as XmlElement;
                    if (element != null)
                    {
                        loadItem(element);
                    }
                }
            }

            // Sort by descending title length so that longer titles are highlighted first,
            // avoiding partial title replacement like "living quarters" over "living"
            List<HelpItem> helpItems = new List<HelpItem>();
            helpItems.AddRange(mItems.Values);
            // Subtracting i1 from i2 orders the longest titles first, e.g. lengths 6, 15, 11
            // become 15, 11, 6.
            helpItems.Sort((i1, i2) => { return i2.getTitle().Length - i1.getTitle().Length; });

            foreach (HelpItem helpItem in helpItems)
            {
                // Each item is matched against the full sorted list, including itself; its own
                // title may be highlighted but is never added as a link.
                helpItem.highlight(helpItems);
            }

            performanceTimer.log("Loaded " + mItems.Count + " help items");
        }

        public override void destroy()
        {
            foreach (HelpItem item in mItems.Values)
            {
                item.destroy();
            }
        }

        /// <summary>
        /// Generates a new help item from an xml node.
        /// </summary>
        private void loadItem(XmlElement item)
        {
            string id = item.GetAttribute("id");
            string title = item.GetAttribute("title");
            string text = item.GetAttribute("text");
            string icon = item.GetAttribute("icon");

            if (id.Length == 0)
            {
                // An empty id only warns; the item is still built and stored under the empty key.
                Debug.LogWarning("Item has no id: " + item.Name);
            }

            if (title.Length > 0)
            {
                // A title attribute is a StringList key; without one, the key is the id converted
                // by camelCaseToLowercase.
                title = StringList.get(title);
            }
            else
            {
                title = StringList.get(Util.camelCaseToLowercase(id));
            }

            if (text.Length > 0)
            {
                text = StringList.get(text).Trim();
            }
            else
            {
                // Without a text attribute, a "help_" key built from the converted id is tried; if
                // StringList lacks it, the item has no text, which skips recipe substitution and
                // highlighting.
                string stringId = "help_" + Util.camelCaseToLowercase(id);
                if (StringList.exists(stringId))
                {
                    text = StringList.get(stringId);
                }
                else
                {
                    text = null;
                }
            }

            if (icon.Length == 0)
            {
                // The default icon name is "icon_" plus the converted id, then looked up in
                // HelpItem's folder list.
                icon = "icon_" + Util.camelCaseToLowercase(id);
            }

            HelpItem helpItem = new HelpItem(id, title, text, icon);
            foreach (XmlElement childNode in item.ChildNodes)
            {
                if (childNode.Name == "links")
                {
                    string linksTitle = childNode.GetAttribute("title");
                    if (linksTitle.Length > 0)
                    {
                        helpItem.setLinksTitle(StringList.get(linksTitle));
                    }
                    // Each child of a links element adds its id attribute as a link in document
                    // order, ahead of any links added later by highlighting.
                    foreach (XmlElement link in childNode.ChildNodes)
                    {
                        helpItem.addLink(link.GetAttribute("id"));
                    }
                }
            }

            // Dictionary.Add throws on a repeated key, so every id in the XML must be unique.
            mItems.Add(helpItem.getId(), helpItem);
        }

        /// <summary>
        /// Gets help item from the help manager's database of help items.
        /// </summary>
        public HelpItem findItem(string id)
        {
            if (mItems.ContainsKey(id))
            {
                return mItems[id];
            }
            return null;
        }
    }
}
