/*
 * Tracks which technologies the colony has acquired, as a set of Tech instances. acquire adds a
 * tech and notifies the callback supplied by init. Saves store each tech's class name, and loading
 * resolves those names through TechList, logging and skipping unknown ones. Queries report whether
 * a tech is acquired, whether a specialization's required tech is owned, and how many techs are
 * acquired.
 */
using System.Collections.Generic;

using System.Xml;

using UnityEngine;

namespace Planetbase
{
    public class TechManager : Singleton<TechManager>
    {
        GuiDefinitions.Callback mCompletionCallback;

        HashSet<Tech> mAcquiredTechs = new HashSet<Tech>();

        public TechManager()
        {
        }

        public void acquire(Tech tech)
        {
            mAcquiredTechs.Add(tech);

            // init must run first, or the callback is null. The callback fires even when the tech
            // was already in the set.
            mCompletionCallback(tech);
        }

        public void serialize(XmlNode rootNode, string name)
        {
            XmlNode node = Serialization.createNode(rootNode, name);

            foreach (Tech tech in mAcquiredTechs)
            {
                Serialization.serializeString(node, "tech", tech.GetType().Name);
            }
        }

        public void deserialize(XmlNode node)
        {
            if (node != null)
            {
                // Every child is read as a tech name, whatever its element name. Entries are added
                // to the existing set, which is not cleared first.
                foreach (XmlNode child in node.ChildNodes)
                {
                    string techName = Serialization.deserializeString(child);
                    Tech tech = TypeList<Tech, TechList>.find(techName);
                    if (tech == null)
                    {
                        Debug.LogError("Invalid tech name: " + techName);
                        continue;
                    }
                    mAcquiredTechs.Add(tech);
                }
            }
        }

        public bool isAcquired(Tech tech)
        {
            return mAcquiredTechs.Contains(tech);
        }

        /// <summary>
        /// A specialization with no required tech is always enabled.
        /// </summary>
        public bool isBotSpecializationEnabled(Specialization specialization)
        {
            if (specialization.getRequiredTech() != null)
            {
                return isAcquired(specialization.getRequiredTech());
            }

            // No tech required
            return true;
        }

        public void init(GuiDefinitions.Callback completionCallback)
        {
            mCompletionCallback = completionCallback;
        }

        public int getAcquiredCount()
        {
            return mAcquiredTechs.Count;
        }
    }
}
