/*
 * Message is one on-screen notification. Its flags choose its lifetime, the sound it plays as it
 * appears, and its blinking. It exposes slide and flash values for rendering, and on click it
 * either runs a callback or scrolls the camera to its target. MessageLog holds the visible
 * messages and drops exact duplicates. It merges repeats that share a condensed message into that
 * one message with a count, and keeps the list near five by dismissing a message that isn't
 * important. update must be called every frame with the time step; it ages the messages and
 * removes at most one expired message per call.
 */
namespace Planetbase
{
    using System.Collections.Generic;
    using System.Reflection;

    public class Message
    {
        /// <summary>
        /// Lifetimes in seconds. init checks Hint before Important, so a message with both flags
        /// lasts 50 seconds.
        /// </summary>
        public const float DefaultTime = 10f;
        public const float ImportantTime = 25f;
        public const float HintTime = 50f;

        /// <summary>
        /// Bit flags, combined with |. Warning and PowerDown pick the appearance sound. Important
        /// and Hint pick the lifetime, and Important also makes the message blink and keeps it from
        /// being evicted by the log limit.
        /// </summary>
        public const int FlagWarning               = 1 << 0;
        public const int FlagPowerDown             = 1 << 1;
        public const int FlagImportant             = 1 << 2;
        public const int FlagHint                  = 1 << 3;

        private UnityEngine.Texture2D mIcon;
        private Selectable mTargetSelectable;
        private UnityEngine.Texture2D mTargetIcon;
        private string mDescription;
        private float mTimeLeft;
        private float mTotalTime;
        private int mFlags;
        private GuiDefinitions.Callback mCallback;
        private object mParameter;
        /// <summary>
        /// onClick treats zero as having no position and then does not scroll the camera.
        /// </summary>
        private UnityEngine.Vector3 mTargetPosition = UnityEngine.Vector3.zero;
        /// <summary>
        /// How many messages this one stands for; getDescription appends "(xN)" once it reaches 2.
        /// </summary>
        private int mCondensationCount = 1;
        /// <summary>
        /// Summary message shared by messages of one kind; when a second of that kind arrives,
        /// MessageLog shows this one with a count instead.
        /// </summary>
        private Message mCondendensedMessage;

        /// <summary>
        /// Shared instances built in the static constructor. Being single objects, they can be
        /// compared by reference when they are used as condensed messages.
        /// </summary>
        public static Message StructuresBuilt;
        public static Message ComponentsBuilt;
        public static Message StructuresNoPower;
        public static Message StructuresNoWater;
        public static Message StructuresNoOxygen;
        public static Message Intruders;
        public static Message IntrudersKilled;
        public static Message DeathGeneric;
        public static Message DeathOxygen;
        public static Message DeathStarvation;
        public static Message DeathDehydration;
        public static Message DeathBot;

        /// <summary>
        /// Icon and position are read from the selectable at once, so it must not be null. A null
        /// icon falls back to the alert icon.
        /// </summary>
        public Message(string description, UnityEngine.Texture2D icon, Selectable targetSelectable, int flags = 0)
        {
            mDescription = description;
            mTargetSelectable = targetSelectable;
            mIcon = icon;
            if ( mIcon == null )
            {
                mIcon = ResourceList.StaticIcons.MessageAlert;
            }
            mTargetIcon = targetSelectable.getIcon();
            mTargetPosition = targetSelectable.getPosition();
            mFlags = flags;
            init();
        }

        /// <summary>
        /// Fixed position with no selectable, so destroying an object never shortens this message.
        /// </summary>
        public Message(string description, UnityEngine.Texture2D icon, UnityEngine.Texture2D targetIcon, UnityEngine.Vector3 targetPosition, int flags = 0)
        {
            mDescription = description;
            mTargetSelectable = null;
            mIcon = icon;
            mTargetIcon = targetIcon;
            mTargetPosition = targetPosition;
            mFlags = flags;
            init();
        }

        /// <summary>
        /// No target position is set, so it stays zero and a left click only dismisses.
        /// </summary>
        public Message(string description, UnityEngine.Texture2D icon, int flags)
        {
            mDescription = description;
            mTargetSelectable = null;
            mIcon = icon;
            mFlags = flags;
            init();
        }

        /// <summary>
        /// A left click calls the callback with the parameter instead of scrolling the camera.
        /// </summary>
        public Message(string description, UnityEngine.Texture2D icon, GuiDefinitions.Callback callback, object parameter, int flags = 0)
        {
            mDescription = description;
            mTargetSelectable = null;
            mIcon = icon;
            mTargetIcon = null;
            mCallback = callback;
            mParameter = parameter;
            mFlags = flags;
            init();
        }

        public Message(string description, int flags = 0)
        {
            mDescription = description;
            mIcon = ResourceList.StaticIcons.MessageAlert;
            mFlags = flags;
            init();
        }

        /// <summary>
        /// Runs before Message is first used, so the shared instances exist by then. It needs
        /// StringList and the static icons to be available at that point.
        /// </summary>
        static Message()
        {
            initStrings();
        }

        public bool hasFlag(int flag)
        {
            return ((mFlags & flag) != 0);
        }

        /// <summary>
        /// Also restarts a condensed message's lifetime when MessageLog reuses it.
        /// </summary>
        public void init()
        {
            if ( hasFlag(FlagHint) )
            {
                mTotalTime = HintTime;
            }
            else if ( hasFlag(FlagImportant) )
            {
                mTotalTime = ImportantTime;
            }
            else
            {
                mTotalTime = DefaultTime;
            }
            mTimeLeft = mTotalTime;
        }

        public UnityEngine.Texture2D getIcon()
        {
            return mIcon;
        }

        public UnityEngine.Texture2D getTargetIcon()
        {
            return mTargetIcon;
        }

        /// <summary>
        /// Follows the selectable while it is alive; after it is destroyed, the position stored at
        /// construction or by setTargetPosition is used.
        /// </summary>
        public UnityEngine.Vector3 getTargetPosition()
        {
            if ( mTargetSelectable != null && !mTargetSelectable.isDestroyed() )
            {
                return mTargetSelectable.getPosition();
            }
            return mTargetPosition;
        }

        public string getDescription()
        {
            if ( mCondensationCount < 2 )
            {
                return mDescription;
            }
            else
            {
                return mDescription + " (x" + mCondensationCount + ")";
            }
        }

        /// <summary>
        /// Returns true once expired. The sound plays once, when the time left first drops past the
        /// end of the half-second slide-in. For example, with 10 seconds and steps of 0.3, the step
        /// from 9.7 to 9.4 crosses 9.5 and plays it.
        /// </summary>
        public bool update(float timeStep)
        {
            float previousTimeLeft = mTimeLeft;
            mTimeLeft -= timeStep;

            if ( previousTimeLeft > mTotalTime - 0.5f && mTimeLeft <= mTotalTime - 0.5f )
            {
                if ( hasFlag(FlagWarning) )
                {
                    AudioPlayer.getInstance().play(SoundList.getInstance().MessageAlert);
                }
                else if ( hasFlag(FlagPowerDown) )
                {
                    AudioPlayer.getInstance().play(SoundList.getInstance().MessagePowerDown);
                }
                else
                {
                    AudioPlayer.getInstance().play(SoundList.getInstance().Message);
                }
            }

            // A destroyed target cuts the remaining life to 1 second, so the message fades out
            // soon after.
            if ( mTargetSelectable != null &&
                 mTargetSelectable.isDestroyed() &&
                 mTimeLeft > 1f )
            {
                mTimeLeft = 1f;
            }

            return ( mTimeLeft <= 0f );
        }

        /// <summary>
        /// 0 while resting, rising to 1 at both ends. With 10 seconds total, a time left of 9.75
        /// gives 0.5 and 0.25 also gives 0.5.
        /// </summary>
        public float getRenderOffset()
        {
            if ( mTimeLeft < 0.5f )
            {
                return 1f - mTimeLeft * 2f;
            }
            else if ( mTimeLeft > mTotalTime - 0.5f )
            {
                return 2f * (mTimeLeft - (mTotalTime - 0.5f));
            }

            return 0f;
        }

        public float getTimeElapsed()
        {
            return mTotalTime - mTimeLeft;
        }

        /// <summary>
        /// A short pulse right after the slide-in. With 10 seconds total, between 9.5 and 9.25 left
        /// the value rises from 0 to 1 at 9.375 and back down.
        /// </summary>
        public float getFlashing()
        {
            float max = mTotalTime - 0.5f;
            float min = mTotalTime - 0.75f;
            if ( mTimeLeft < max && mTimeLeft > min )
            {
                float value = (mTimeLeft - min)/(max - min);
                return 1f - UnityEngine.Mathf.Abs(value - 0.5f) * 2f;
            }

            if ( hasFlag(FlagImportant) )
            {
                // Important messages then blink, lit whenever the rounded time left is even.
                if ( UnityEngine.Mathf.RoundToInt(mTimeLeft)%2 == 0 )
                {
                    return 1f;
                }
            }

            return 0f;
        }

        public Selectable getTargetSelectable()
        {
            return mTargetSelectable;
        }

        public float getTimeLeft()
        {
            return mTimeLeft;
        }

        /// <summary>
        /// Jumps straight to the half-second slide-out. A message already leaving is not
        /// lengthened.
        /// </summary>
        public void dismiss()
        {
            if( mTimeLeft > 0.5f )
            {
                mTimeLeft = 0.5f;
            }
        }

        /// <summary>
        /// Any button dismisses the message; only button 0 first runs the callback or scrolls.
        /// </summary>
        public void onClick(int button)
        {
            if ( button == 0 )
            {
                if ( mCallback != null )
                {
                    mCallback(mParameter);
                }
                else if ( mTargetPosition != UnityEngine.Vector3.zero )
                {
                    CameraManager.getInstance().scrollToPosition(getTargetPosition());
                }
            }

            dismiss();
        }

        public void setTargetIcon(UnityEngine.Texture2D targetIcon)
        {
            mTargetIcon = targetIcon;
        }

        public void setCondensedMessage(Message condendensedMessage)
        {
            mCondendensedMessage = condendensedMessage;
        }

        public Message getCondensedMessage()
        {
            return mCondendensedMessage;
        }

        public void setTargetPosition(UnityEngine.Vector3 targetPosition)
        {
            mTargetPosition = targetPosition;
        }

        public void setCondensationCount(int condensationCount)
        {
            mCondensationCount = condensationCount;
        }

        public int getCondensationCount()
        {
            return mCondensationCount;
        }

        public static void initStrings()
        {
            StructuresBuilt = new Message(StringList.get("message_structures_completed"), ResourceList.StaticIcons.BuildInterior, 0);
            ComponentsBuilt = new Message(StringList.get("message_components_completed"), ResourceList.StaticIcons.BuildInterior, 0);
            StructuresNoPower = new Message(StringList.get("message_structures_no_power"), ResourceList.StaticIcons.PowerConsumption, FlagPowerDown);
            StructuresNoWater = new Message(StringList.get("message_structures_no_water"), ResourceList.StaticIcons.WaterConsumption, FlagWarning);
            StructuresNoOxygen = new Message(StringList.get("message_structures_no_oxygen"), ResourceList.StaticIcons.OxygenConsumption, FlagWarning);
            Intruders = new Message(StringList.get("message_intruders"), ResourceList.StaticIcons.Intruder, 0);
            IntrudersKilled = new Message(StringList.get("message_intruders_killed"), ResourceList.StaticIcons.Death, ResourceList.StaticIcons.Intruder, UnityEngine.Vector3.zero);
            DeathGeneric = new Message(StringList.get("message_colonists_died"), ResourceList.StaticIcons.Death, ResourceList.StaticIcons.Male, UnityEngine.Vector3.zero);
            DeathOxygen = new Message(StringList.get("message_colonists_died_oxygen"), ResourceList.StaticIcons.Death, 0);
            DeathStarvation = new Message(StringList.get("message_colonists_died_starvation"), ResourceList.StaticIcons.Death, 0);
            DeathDehydration = new Message(StringList.get("message_colonists_died_dehydration"), ResourceList.StaticIcons.Death, 0);
            DeathBot = new Message(StringList.get("message_bots_died"), ResourceList.StaticIcons.Condition, 0);
        }
    }

    public class MessageLog : Singleton<MessageLog>
    {
        /// <summary>
        /// A soft limit. Going over it only starts one message's fade-out, so the list can briefly
        /// hold more than five.
        /// </summary>
        private const int MaxMessages = 5;
        private List<Message> mMessages = new List<Message>();

        /// <summary>
        /// Compares by reference. Messages without a selectable match only a null argument.
        /// </summary>
        public void dismissMessages(Selectable selectable)
        {
            for ( int i = 0; i < mMessages.Count; ++i )
            {
                if ( mMessages[i].getTargetSelectable() == selectable )
                {
                    mMessages[i].dismiss();
                }
            }
        }

        public void addMessage(Message message)
        {
            // Same text and same target means a duplicate, which is dropped without restarting it.
            // The text includes any "(xN)" suffix.
            for ( int i = 0; i < mMessages.Count; ++i )
            {
                if ( mMessages[i].getDescription() == message.getDescription() &&
                     mMessages[i].getTargetSelectable() == message.getTargetSelectable() )
                {
                    return;
                }
            }

            // If the summary is already shown, its count goes up. If another message sharing the
            // same summary is shown, the summary takes that message's slot with a count of 2.
            Message condensedMessage = message.getCondensedMessage();
            if ( condensedMessage != null )
            {
                for ( int i = 0; i < mMessages.Count; ++i )
                {
                    Message otherMessage = mMessages[i];
                    if ( otherMessage == condensedMessage )
                    {
                        // The lifetime is restarted only after 2 seconds, so a burst of repeats
                        // does not replay the slide-in and sound each time.
                        if ( condensedMessage.getTimeElapsed() > 2f )
                        {
                            condensedMessage.init();
                        }

                        condensedMessage.setTargetPosition(otherMessage.getTargetPosition());
                        condensedMessage.setCondensationCount(condensedMessage.getCondensationCount() + 1);
                        return;
                    }
                    else if ( otherMessage.getCondensedMessage() == condensedMessage )
                    {
                        // Replacing in place keeps the list order.
                        mMessages[i] = condensedMessage;

                        if ( condensedMessage.getTimeElapsed() > 2f )
                        {
                            condensedMessage.init();
                        }

                        // The summary points where the message it replaced pointed.
                        condensedMessage.setTargetPosition(otherMessage.getTargetPosition());
                        condensedMessage.setCondensationCount(2); // Already counting with the original message.

                        return;
                    }
                }
            }

            mMessages.Add(message);

            // Dismisses the first message in list order that is neither important nor already
            // leaving. If all are important or leaving, none is dismissed.
            if ( mMessages.Count > MaxMessages )
            {
                for ( int i = 0; i < mMessages.Count; ++i )
                {
                    if ( !mMessages[i].hasFlag(Message.FlagImportant) &&
                        mMessages[i].getTimeLeft() > 0.5f )
                    {
                        mMessages[i].dismiss();
                        break;
                    }
                }
            }
        }

        public void update(float timeStep)
        {
            int count = mMessages.Count;
            // The break stops after the first removal, so the loop never reads past the shortened
            // list. Messages after the removed one skip this frame's update, and any other expired
            // message goes on a later call.
            for ( int i = 0; i < count; ++i )
            {
                if ( mMessages[i].update(timeStep) )
                {
                    mMessages.Remove(mMessages[i]);
                    break;
                }
            }
        }

        public int getMessageCount()
        {
            return mMessages.Count;
        }

        public Message getMessage(int i)
        {
            return mMessages[i];
        }

        public bool contains(Message message)
        {
            return mMessages.Contains(message);
        }
    }
}
