/*
 * Represents one pending group of visitors: a visitor type and a head count, from which it derives
 * the landing ship size and a localized wording of the group size. getDescription fills a
 * localized template with that wording and the type's lowercased description, then wraps both in
 * highlight markup. serialize stores the type's class name and the count; deserialize resolves the
 * name back through TypeList and falls back to VisitorEventSpatialAccidentVictims when the name is
 * not found.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
    public class VisitorEvent
	{
        private VisitorEventType mEventType;
        private int mVisitorCount;

        /// <summary>
        /// Both parameters have defaults so an empty instance can be created first and then filled
        /// by deserialize.
        /// </summary>
        public VisitorEvent(VisitorEventType eventType = null, int visitorCount = 0)
		{
            mEventType = eventType;
            mVisitorCount = visitorCount;
        }

        public VisitorEventType getVisitorEventType()
        {
            return mEventType;
        }

        public int getVisitorCount()
        {
            return mVisitorCount;
        }

        public LandingShip.Size getShipSize()
        {
            // Counts below 9 use a regular ship, so 8 gives Regular and 9 gives Large; the manager
            // holds an event back until a landing module for this size exists.
            return mVisitorCount < 9 ? LandingShip.Size.Regular : LandingShip.Size.Large;
        }

        public string getDescription()
        {
            string countString = getVisitorCountToString(mVisitorCount);
            string visitorString = mEventType.getVisitorDescription().ToLower();
            string processedString = StringList.get("visitor_event_description", countString, visitorString);
            // Each call wraps only the first case-insensitive match that starts a word, and the
            // highlight extends to the next separator after the phrase. The second search runs
            // over text that already contains the first markup.
            processedString = Util.highlightWord(processedString, countString, GuiStyles.UiColorMainHex);
            processedString = Util.highlightWord(processedString, visitorString, GuiStyles.UiColorMainHex);

            return processedString;
        }
        
        public string getVisitorCountToString(int count)
        {
            // Uses the same threshold of 9 as getShipSize, so "small" groups are exactly those
            // that arrive on regular ships; 9 to 11 gives medium, 12 or more gives large.
            if(count < 9)
            {
                return StringList.get("visitor_amount_small");
            }
            
            if(count < 12)
            {
                return StringList.get("visitor_amount_medium");
            }
            
            return StringList.get("visitor_amount_large");
        }

        public void serialize(XmlNode parent, string name)
        {
            if(mEventType == null)
            {
                Debug.LogWarning("Event type is null in event: " + name);
            }

            // The concrete class name, such as VisitorEventFugitives, becomes the node's type and
            // is what deserialize looks up.
            XmlNode node = Serialization.createNode(parent, name, mEventType.GetType().Name);
            
            Serialization.serializeInt(node, "visitor-count", mVisitorCount);
        }

        public void deserialize(XmlNode node)
        {
            mEventType = TypeList<VisitorEventType, VisitorEventTypeList>.find(Serialization.deserializeType(node));
            if (mEventType == null)
            {
                Debug.LogWarning("Event type is null in event: " + Serialization.deserializeType(node) + ", assigning default VisitorEventSpatialAccidentVictims");
                mEventType = TypeList<VisitorEventType, VisitorEventTypeList>.find<VisitorEventSpatialAccidentVictims>();
            }

            mVisitorCount = Serialization.deserializeInt(node["visitor-count"]);
        }
    }
}
