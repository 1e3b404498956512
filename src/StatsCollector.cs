/*
 * Samples colony statistics on a fixed game-time schedule and keeps a bounded history for each
 * one, keyed by name. The constructor registers one history per resource type, per specialization,
 * for the Colonist, Bot and Guest classes, and for five named power, water and oxygen figures.
 * update accumulates elapsed time and calls refresh, which appends one sample to every history.
 * getEvolution reads a stat back by type or key. serialize writes every history as a "counter"
 * node, and deserialize restores only names that are already registered.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
    public class StatsCollector : Singleton<StatsCollector>
    {
        /// <summary>
        /// Divides one day-plus-night cycle into sample periods; for example, a cycle of 1200 gives
        /// a period of 1200 / 6 = 200.
        /// </summary>
        public const float RefreshesPerDay = 6F;
        /// <summary>
        /// Passed to every CountHistory constructor; 48 samples at six refreshes per day would span
        /// eight days.
        /// </summary>
        public const int Backlog = 48;

        /// <summary>
        /// Keys for stats that have no type of their own. refresh, getEvolution and deserialize all
        /// match these exact strings, so renaming one also stops saved data under the old name from
        /// loading.
        /// </summary>
        public const string StatPowerBalance = "PowerBalance";
        public const string StatWaterBalance = "WaterBalance";
        public const string StatOxygenBalance = "OxygenBalance";
        public const string StatPowerStorage = "PowerStorage";
        public const string StatWaterStorage = "WaterStorage";

        float mTime;
        float mRefreshPeriod;
        /// <summary>
        /// Keys are a type's short Name or one of the Stat constants. Dictionary.Add throws on a
        /// duplicate, so two registered types sharing a Name would make the constructor throw.
        /// </summary>
        Dictionary<string, CountHistory> mData = new Dictionary<string, CountHistory>();

        public StatsCollector()
        {
            foreach (ResourceType resourceType in TypeList<ResourceType, ResourceTypeList>.get())
            {
                addStat(resourceType.GetType());
            }

            foreach (Specialization specialization in TypeList<Specialization, SpecializationList>.get())
            {
                addStat(specialization.GetType());
            }

            addStat(typeof(Colonist));
            addStat(typeof(Bot));
            addStat(typeof(Guest));

            addStat(StatPowerBalance);
            addStat(StatWaterBalance);
            addStat(StatOxygenBalance);
            addStat(StatPowerStorage);
            addStat(StatWaterStorage);

            // Computed once here, so later changes to the day or night length do not change the
            // sampling period.
            mRefreshPeriod = (Singleton<EnvironmentManager>.getInstance().getDayTime() + Singleton<EnvironmentManager>.getInstance().getNightTime())/RefreshesPerDay;
            // Starting at the full period makes the first update with any positive step take a
            // sample immediately, instead of waiting a whole period.
            mTime = mRefreshPeriod;
        }

        void addStat(Type type)
        {
            // Only the short type name is used, without the namespace.
            addStat(type.Name);
        }

        void addStat(string name)
        {
            mData.Add(name, new CountHistory(name, Backlog));
        }

        /// <summary>
        /// Expects elapsed game time. mTime is reset to zero rather than reduced by the period, so
        /// overshoot is dropped and one large step triggers at most one refresh. For example, with
        /// a period of 200, mTime 190 and a step of 30, mTime reaches 220, a refresh runs, and
        /// mTime becomes 0 (the extra 20 is lost).
        /// </summary>
        public void update(float timeStep)
        {
            mTime += timeStep;
            // Strict comparison, so reaching exactly the period waits for the next step.
            if (mTime > mRefreshPeriod)
            {
                refresh();
                mTime = 0F;
            }
        }

        void refresh()
        {
            // Resources
            foreach (ResourceAmount amount in Resource.getTotalAmounts())
            {
                string name = amount.getResourceType().GetType().Name;
                // The indexer throws if the name was not registered, so every type returned by
                // getTotalAmounts must be in the resource type list used by the constructor.
                CountHistory data = mData[name];

                data.add(amount.getAmount());
            }

            // Specializations
            foreach (Specialization specialization in TypeList<Specialization, SpecializationList>.get())
            {
                int count = Character.getCountOfSpecialization(specialization);

                mData[specialization.GetType().Name].add(count);
            }

            // These counts are read once and used both for their own stats and for oxygen
            // consumption below.
            int numColonists = Character.getCountOfType<Colonist>();
            int numGuests = Character.getCountOfType<Guest>();

            // Colonists
            mData[typeof(Colonist).Name].add(numColonists);
            // Bots
            mData[typeof(Bot).Name].add(Character.getCountOfType<Bot>());
            // Guests
            mData[typeof(Guest).Name].add(numGuests);

            // Other data
            mData[StatPowerBalance].add(Module.getOverallPowerBalance());
            mData[StatWaterBalance].add(Module.getOverallWaterBalance());

            // Oxygen balance is generation minus one unit per colonist and guest; bots are not
            // counted. For example, generation 10 with 4 colonists and 2 guests gives 10 - 6 = 4.
            mData[StatOxygenBalance].add(Module.getOverallOxygenGeneration() - ((numColonists + numGuests) * 1));

            mData[StatPowerStorage].add(Module.getOverallPowerStorage());
            mData[StatWaterStorage].add(Module.getOverallWaterStorage());
        }

        /// <summary>
        /// Looks up by short type name; an unregistered name throws, and the value itself comes
        /// from CountHistory.
        /// </summary>
        public int getEvolution(Type type)
        {
            return getEvolution(type.Name);
        }

        public int getEvolution(string name)
        {
            return mData[name].getEvolution();
        }

        public void serialize(XmlNode parent, string name)
        {
            XmlNode node = Serialization.createNode(parent, name);
            
            // Each history writes its own node, in dictionary enumeration order.
            foreach (CountHistory counter in mData.Values)
            {
                counter.serialize(node, "counter");
            }
        }

        public void deserialize(XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "counter")
                {
                    // Each counter's key is read with deserializeType. Unknown keys are skipped,
                    // and registered stats missing from the save keep whatever they already held.
                    string name = Serialization.deserializeType(child);
                    if (mData.ContainsKey(name))
                    {
                        mData[name].deserialize(child);
                    }
                    // Else ignore. Some deprecated data may still persist in older save files.
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made by callers alter the
        /// collector's state.
        /// </summary>
        public Dictionary<string, CountHistory> getData()
        {
            return mData;
        }
    }
}
