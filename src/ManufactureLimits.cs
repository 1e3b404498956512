/*
 * Holds manufacturing caps: one shared cap for bots and one cap for each resource type carrying
 * flag 64. All caps start at int.MaxValue, so nothing is limited until a cap is set. serialize and
 * deserialize write and read the same keys, "bot-limit" and "<ClassName>-limit", walking the type
 * list with the same flag filter the constructor used. isUnderLimit compares current totals
 * against these caps for a component's production.
 */
using System.Collections.Generic;
using System.Xml;

namespace Planetbase
{
    // Allows to put limits on manufacturing of individual item types.
    public class ManufactureLimits : Singleton<ManufactureLimits>
    {
        private RefInt mBotLimit;
        private Dictionary<ResourceType, RefInt> mResourceLimits = new Dictionary<ResourceType, RefInt>();

        public ManufactureLimits()
        {
            mBotLimit = new RefInt(0);
            mBotLimit.set(int.MaxValue);

            foreach (ResourceType resourceType in TypeList<ResourceType, ResourceTypeList>.get())
            {
                // Only resource types with flag 64 get an entry; getResourceLimit returns null for
                // all others.
                if (resourceType.hasFlag(64))
                {
                    mResourceLimits.Add(resourceType, new RefInt(int.MaxValue));
                }
            }
        }

        public void serialize(XmlNode parent, string name)
        {
            XmlNode node = Serialization.createNode(parent, name);

            if (node != null)
            {
                // Save bot limit.
                Serialization.serializeInt(node, "bot-limit", mBotLimit.get());

                // Save resource limits.
                foreach (ResourceType resourceType in TypeList<ResourceType, ResourceTypeList>.get())
                {
                    if (resourceType.hasFlag(64))
                    {
                        string className = resourceType.GetType().Name;
                        // Key names use the resource type's class name, so renaming a class
                        // changes the key that is written.
                        Serialization.serializeInt(node, className + "-limit", mResourceLimits[resourceType].get());
                    }
                }
            }
        }

        public void deserialize(XmlNode node)
        {
            if (node != null)
            {
                // Load bot limit.
                mBotLimit.set(Serialization.deserializeInt(node["bot-limit"]));

                // Load resource limits.
                foreach (ResourceType resourceType in TypeList<ResourceType, ResourceTypeList>.get())
                {
                    if (resourceType.hasFlag(64))
                    {
                        string className = resourceType.GetType().Name;
                        // The indexer finds every key here because the constructor added exactly
                        // the types this filter selects.
                        mResourceLimits[resourceType].set(Serialization.deserializeInt(node[className + "-limit"]));
                    }
                }
            }
        }

        public RefInt getResourceLimit(ResourceType resourceType)
        {
            RefInt limit;

            if (mResourceLimits.TryGetValue(resourceType, out limit))
            {
                return limit;
            }
            else
            {
                return null;
            }
        }

        public RefInt getBotLimit()
        {
            return mBotLimit;
        }

        // Returns false when the component's production has reached its limit.
        public bool isUnderLimit(ConstructionComponent component)
        {
            ComponentType myComponentType = component.getComponentType();
            // Only the first production item is checked; components with no production always
            // count as under the limit.
            if (myComponentType.getProduction() != null && myComponentType.getProduction().Count > 0)
            {
                ProductionItem item = myComponentType.getProduction()[0];
                ResourceType resourceType = item.getResourceType();
                RefInt limit;
                if (resourceType != null && mResourceLimits.TryGetValue(resourceType, out limit))
                {
                    // Under the limit means strictly below: with 10 in stock and a limit of 10,
                    // this returns false. A resource limit is checked before a bot type.
                    return (Resource.getTotalAmounts().getAmount(resourceType) < limit.get());
                }
                if (item.getBotType() != null)
                {
                    return (Character.getCountOfType<Bot>() < mBotLimit.get());
                }
            }

            return true;
        }
    }
}
