/*
 * Schedules random visitor events and turns them into incoming-transmission messages. update
 * creates a pending event with a random type, 5 to 15 visitors and a 900 second countdown. When
 * the countdown runs out and a landing module fits the ship size, the event fires with the current
 * radio interception chance; either way it is then discarded and replaced on the next update. The
 * chance is refreshed from Module every 1.5 seconds of accumulated time. Clicking the message
 * sends the event to the callback given to init, and onEventAccepted passes it to
 * LandingShipManager.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Planetbase
{
    public class VisitorEventManager : Singleton<VisitorEventManager>
    {
        private const float TickPeriod = 1.5f;

        private GuiDefinitions.Callback mTransmissionCallback;
        private VisitorEvent mNextEvent;
        private float mNextEventTime;
        private float mRadioInterceptionChance;

        /// <summary>
        /// Starting at TickPeriod makes the first update refresh the interception chance
        /// immediately instead of 1.5 seconds later.
        /// </summary>
        private float mTimeSinceTick = TickPeriod;

        public VisitorEventManager() { }
        
        public void init(GuiDefinitions.Callback transmissionCallback)
        {
            mTransmissionCallback = transmissionCallback;
        }

        public void serialize(XmlNode rootNode, string name)
        {
            XmlNode node = Serialization.createNode(rootNode, name);
            
            Serialization.serializeFloat(node, "next-event-time", mNextEventTime);
            if (mNextEvent != null)
            {
                mNextEvent.serialize(node, "visitor-event");
            }
        }

        public void deserialize(XmlNode node)
        {
            if(node == null)
            {
                return;
            }

            // The saved time is restored even without a saved event, but update overwrites it with
            // 900 when it creates a new one.
            mNextEventTime = Serialization.deserializeFloat(node["next-event-time"]);

            // Creates an event on load only if one was saved; otherwise the manager generates a
            // new one on the next update.
            mNextEvent = null;
            if (node["visitor-event"] != null)
            {
                mNextEvent = new VisitorEvent();
                mNextEvent.deserialize(node["visitor-event"]);
            }
        }

        public void update(float timeStep)
        {
            if(mNextEvent == null)
            {
                // The integer overload of Random.Range excludes its maximum, so counts run from 5
                // to 15.
                mNextEvent = new VisitorEvent(getRandomEvent(), Random.Range(5, 16));
                mNextEventTime = 900.0f;
            }

            mNextEventTime -= timeStep;
            // Without a fitting landing module the event stays pending and the time keeps falling
            // below zero, so the check repeats every update until a module appears.
            if(mNextEventTime <= 0.0f && mNextEvent != null && LandingShipManager.findLandingModule(mNextEvent.getShipSize()) != null)
            {
                // A chance of 0.25 fires roughly one event in four; unfired events are lost rather
                // than retried.
                if(Random.Range(0.0f, 1.0f) <= mRadioInterceptionChance)
                {
                    onEventTriggered(mNextEvent);
                }

                mNextEvent = null;
            }

            if(mTimeSinceTick >= TickPeriod)
            {
                tick();

                mTimeSinceTick = 0.0f;
            }

            mTimeSinceTick += timeStep;
        }

        private void tick()
        {
            mRadioInterceptionChance = Module.calculateRadioInterceptionChance();
        }

        public float getRadioInterceptionChance()
        {
            return mRadioInterceptionChance;
        }

        public void onEventTriggered(VisitorEvent visitorEvent)
        {
            // The event travels with the message and comes back as the argument of onEventClicked.
            Message message = new Message(StringList.get("message_incoming_transmission"), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeRadioAntenna>().getIcon(), onEventClicked, visitorEvent, Message.FlagImportant);

            MessageLog.getInstance().addMessage(message);
        }

        private void onEventClicked(object eventObject)
        {
            mTransmissionCallback(eventObject);
        }

        /// <summary>
        /// The argument must be the VisitorEvent that was attached to the message, since it is cast
        /// directly.
        /// </summary>
        public void onEventAccepted(object eventTypeObject)
        {
            LandingShipManager.getInstance().generateVisitorEvent((VisitorEvent)eventTypeObject);
        }

        private VisitorEventType getRandomEvent()
        {
            List<VisitorEventType> types = TypeList<VisitorEventType, VisitorEventTypeList>.get();

            return types[Random.Range(0, types.Count)];
        }
    }
}
