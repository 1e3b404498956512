/*
 * Base class for anything in the world the player can select. It holds the state all of them
 * share: overhead signs, interactions with characters, the selectables currently targeting this
 * one, description items, and sounds tied to its position. Signs are stored by sign type, and
 * after every add or remove only the most important one stays active. The interaction list is
 * created on first use and mirrored into description items. Targeters feed counts of potential
 * users and checks for resource deliveries. destroy removes the signs and stops looping sounds
 * that AudioPlayer holds for this object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	public abstract class Selectable
	{
		protected bool mSelected;
		protected ListWrapper<DescriptionItem> mDescriptionItems;
		protected List<Interaction> mInteractions;
		/// <summary>
		/// Selectables that have this one as their target; addTargeter does not check, so
		/// duplicates can appear.
		/// </summary>
		protected List<Selectable> mTargeters = new List<Selectable>();
		/// <summary>
		/// Keyed by the integer value of SignType, so there is at most one sign per type.
		/// </summary>
		private Dictionary<int, Sign> mSigns = new Dictionary<int, Sign>();

		public abstract string getName();
		public abstract Texture2D getIcon();
		public abstract GameObject getGameObject();
		public abstract GameObject getSelectionModel();
		public abstract Vector3 getPosition();
		public abstract float getHeight();
		public abstract float getRadius();
		public abstract Location getLocation();
		public abstract int getId();

		public virtual bool useExtrudedSelection()
		{
			return false;
		}

		public virtual float getOutlineWidth()
		{
			return 0.5f;
		}

		public virtual string getDescription()
		{
			string result = string.Empty;

			// Who is targeting me?
			if (Singleton<DebugManager>.getInstance().showExtraDescriptionInfo())
			{
				if (mTargeters.Count > 0)
				{
					result += "Targeted by: ";
					for (int i = 0; i < mTargeters.Count; ++i)
					{
						Selectable selectable = mTargeters[i];
						result += selectable.getName();

						if (i < mTargeters.Count - 1)
						{
							result += ", ";
						}
					}

					result += "\n";
				}

				// Whom am I interacting with?
				if (mInteractions != null && mInteractions.Count > 0)
				{
					result += "Interacting with: ";
					for (int i = 0; i < mInteractions.Count; ++i)
					{
						Interaction interaction = mInteractions[i];
						Character otherCharacter = interaction.getCharacter();

						if (otherCharacter != null)
						{
							result += otherCharacter.getName();

							if (i < mInteractions.Count - 1)
							{
								result += ", ";
							}
						}
					}

					result += "\n";
				}
			}

			return result;
		}

		public virtual string getSubtitle()
		{
			return string.Empty;
		}

		public virtual bool isDeleteable(out bool buttonEnabled)
		{
			buttonEnabled = true;
			return true;
		}

		public virtual void recycle()
		{
			ResourceAmounts resourceAmounts = calculateRecycleAmounts();
			if (resourceAmounts != null)
			{
				foreach (ResourceAmount resourceAmount in resourceAmounts)
				{
					// Each unit becomes its own resource. An amount of 3 spawns three resources
					// scattered around the position by an offset derived from the radius, placed
					// outside and dropped idle.
					for (int i = 0; i < resourceAmount.getAmount(); ++i)
					{
						Resource resource = Resource.create(resourceAmount.getResourceType(), getPosition() + MathUtil.randFlatVector(getRadius()), Location.Exterior);
						resource.drop(Resource.State.Idle);
					}
				}
			}
		}

		public virtual bool isDestroyed()
		{
			return false;
		}

		public virtual bool isActionMenuEnabled()
		{
			return true;
		}

		public virtual bool isEditable()
		{
			return false;
		}

		public virtual bool isLockable(out bool buttonLock)
		{
			buttonLock = false;
			return false;
		}

		public virtual void destroy()
		{
			foreach (Sign sign in mSigns.Values)
			{
				sign.destroy();
			}

			// Only looping sounds bound to this object are stopped; one-shot sounds play to the
			// end.
			Singleton<AudioPlayer>.getInstance().stopSelectableLoopingSounds(this);
		}

		public virtual ICollection<Indicator> getIndicators()
		{
			return null;
		}

		public virtual List<DescriptionItem> getDescriptionItems()
		{
			return mDescriptionItems.get();
		}

		public void setDescriptionItem(DescriptionItem item, bool enabled)
		{
			// Adding an item that is present or removing one that is absent does nothing, so the
			// call can repeat on every update.
			if (enabled && !mDescriptionItems.contains(item))
			{
				mDescriptionItems.add(item);
			}
			else if (!enabled && mDescriptionItems.contains(item))
			{
				mDescriptionItems.remove(item);
			}
		}

		public virtual int getMaxUsers()
		{
			return 1;
		}

		public virtual ResourceContainer getResourceContainer()
		{
			return null;
		}

		public void clearSigns()
		{
			foreach (Sign sign in mSigns.Values)
			{
				sign.destroy();
			}

			mSigns.Clear();
		}

		public virtual void setSelected(bool selected)
		{
			// The model is restored before the flag changes, and only when this object goes from
			// selected to deselected.
			if(mSelected && !selected && useExtrudedSelection())
			{
				restoreModel();
			}

			mSelected = selected;

			// Selection is told on every call, even when the state has not changed.
			if (mSelected)
			{
				Selection.select(this);
			}
			else
			{
				Selection.deSelect(this);
			}
		}

		public virtual void restoreModel()
		{

		}

		public bool isSelected()
		{
			return mSelected;
		}

		public void setSingleSignEnabled(SignType signId, Sign.Severity severity, Texture2D texture = null)
		{
			// Keeps exactly one sign. With signs A and B and a request for A, both are cleared and
			// A is created again. With only A present, its severity is simply updated.
			if (mSigns.Count != 1 || !mSigns.ContainsKey((int) signId))
			{
				clearSigns();
			}
			setSignEnabled(signId, severity, texture);
		}

		public void setSignEnabled(SignType signId, Sign.Severity severity, Texture2D texture = null)
		{
			Sign sign;
			if (mSigns.TryGetValue((int) signId, out sign))
			{
				// An existing sign only has its severity changed; the active sign is not chosen
				// again here.
				sign.setSeverity(severity);
			}
			else
			{
				mSigns[(int) signId] = new Sign(this, getSignAnchor().gameObject, signId, severity, texture);
				// A new sign may outrank the active one, so the active sign is chosen again.
				prioritizeSigns();
			}
		}

		public virtual Transform getSignAnchor()
		{
			return getGameObject().transform;
		}

		public virtual float getSignYOffset()
		{
			return 1.0f;
		}

		public virtual float getSignSize()
		{
			return 1.0f;
		}

		public void setSignDisabled(SignType signId)
		{
			Sign sign;
			if (mSigns.TryGetValue((int) signId, out sign))
			{
				sign.destroy();
				mSigns.Remove((int) signId);
				// Removing the active sign lets the next most important one show.
				prioritizeSigns();
			}
		}

		public Transform getTransform() 
		{
			return getGameObject().transform;
		}

		public bool hasSign(SignType signId)
		{
			return mSigns.ContainsKey((int) signId);
		}

		protected void prioritizeSigns()
		{
			if (mSigns.Count > 0)
			{
				Sign mostImportantSign = null;

				foreach (KeyValuePair<int, Sign> item in mSigns)
				{
					Sign sign = item.Value;

					// On a tie the first sign found wins, in dictionary order.
					if (mostImportantSign == null || sign.isMoreImportantThan(mostImportantSign))
					{
						mostImportantSign = sign;
					}
				}

				foreach (KeyValuePair<int, Sign> item in mSigns)
				{
					Sign sign = item.Value;
					// The signs not chosen are hidden rather than destroyed.
					sign.setActive(sign == mostImportantSign);
				}
			}
		}

		protected void updateIndicator(Indicator indicator, float decreaseAMount, SignType signType)
		{
			indicator.decrease(decreaseAMount);
			updateSign(indicator, signType);
		}

		protected void updateSign(Indicator indicator, SignType signType)
		{
			// The sign follows the indicator: it shows with the indicator's severity while the
			// indicator is low and is removed otherwise.
			if (indicator.isLow())
			{
				setSignEnabled(signType, indicator.getSignSeverity());
			}
			else
			{
				setSignDisabled(signType);
			}
		}

		public virtual string getHelpId()
		{
			// Uses the runtime type name, so each subclass gets its own help id without overriding
			// this.
			return GetType().Name;
		}

		public virtual ResourceAmounts calculateRecycleAmounts()
		{
			return null;
		}

		public override string ToString()
		{
			return getName();
		}

		public virtual List<CharacterAnimation> getUsageAnimations()
		{
			return null;
		}

		public virtual void setColor(Color color, bool immediate = false)
		{

		}

		// Interactions
		private bool anyInteractions(Character character)
		{
			if (mInteractions != null)
			{
				foreach (Interaction interaction in mInteractions)
				{
					if (interaction.getCharacter() == character)
					{
						return true;
					}
				}
			}

			return false;
		}

		public virtual void addInteraction(Interaction interaction)
		{
			// A duplicate is logged but still added.
			if (anyInteractions(interaction.getCharacter()))
			{
				Debug.LogWarning(getName() + " already interacting with " + interaction.getCharacter().getName());
			}

			if (mInteractions == null)
			{
				mInteractions = new List<Interaction>();
			}
			mInteractions.Add(interaction);

			// Update description items.
			Character character = interaction.getCharacter();
			// A character interacting with itself gets no description item.
			if (character != this)
			{
				mDescriptionItems.add(new DescriptionItem(string.Empty, character.getIcon(), interaction.getPassiveDescription(), character));
			}
		}

		public virtual void removeInteraction(Interaction interaction)
		{
			// Needs the list to exist, which means addInteraction has been called before.
			mInteractions.Remove(interaction);

			Character character = interaction.getCharacter();
			List<DescriptionItem> descriptionItems = mDescriptionItems.get();
			if (descriptionItems != null)
			{
				foreach (DescriptionItem item in descriptionItems)
				{
					if (item.getSelectable() == character)
					{
						mDescriptionItems.remove(item);
						// Only the first item tied to the character is removed per call.
						break;
					}
				}
			}
		}

		public bool anyInteractions()
		{
			return mInteractions != null && mInteractions.Count > 0;
		}

		public Interaction getFirstInteraction()
		{
			if (mInteractions != null && mInteractions.Count > 0)
			{
				return mInteractions[0];
			}
			else
			{
				return null;
			}
		}

		// Targeters
		public void addTargeter(Selectable selectable)
		{
			mTargeters.Add(selectable);
		}

		public void removeTargeter(Selectable selectable)
		{
			mTargeters.Remove(selectable);
		}

		public bool isTargeter(Selectable selectable)
		{
			return mTargeters.Contains(selectable);
		}

		public int getTargeterCount()
		{
			return mTargeters != null ? mTargeters.Count : 0;
		}

		public int getPotentialUserCount(Character excludeCharacter)
		{
			int count = 0;

			if (mTargeters != null)
			{
				// For example, with targeters A and B, interactions with C and A, and A excluded:
				// targeters give 1 and C adds 1, for 2. Interactions by this object itself never
				// count.
				if (mTargeters.Contains(excludeCharacter))
				{
					count += mTargeters.Count - 1;
				}
				else
				{
					count += mTargeters.Count;
				}
			}

			if (mInteractions != null)
			{
				for (int i = 0; i < mInteractions.Count; ++i)
				{
					if (mInteractions[i].getCharacter() != excludeCharacter && mInteractions[i].getCharacter() != this)
					{
						count++;
					}
				}
			}

			return count;
		}

		public bool anyTargetersDeliveringResource(ResourceType resourceType, Character excludeCharacter)
		{
			if (mTargeters != null)
			{
				for (int i = 0; i < mTargeters.Count; ++i)
				{
					// Targeters that are not characters are skipped.
					Character character = mTargeters[i] as Character;
					if (character != null && character != excludeCharacter)
					{
						// Check if it is delivering the desired resource.
						if (character.isLoaded() && character.getLoadedResource().getResourceType() == resourceType)
						{
							return true;
						}
						else
						{
							// A character not carrying the type still counts if it is heading for
							// a resource of that type.
							Target target = character.getTarget();
							if (target != null)
							{
								Resource resource = target.getSelectable() as Resource;

								if (resource != null && resource.getResourceType() == resourceType)
								{
									return true;
								}
							}
						}
					}
				}
			}

			return false;
		}

		public bool anyTargeters()
		{
			return mTargeters != null && mTargeters.Count > 0;
		}

		public int getInteractionCount()
		{
			return mInteractions != null ? mInteractions.Count : 0;
		}

		public int getInteractionIndex(Interaction interaction)
		{
			// Needs the list to exist. It returns 0 both for the first interaction and for one not
			// in the list.
			for (int i = 0, len = mInteractions.Count; i < len; ++i)
			{
				if (mInteractions[i] == interaction)
				{
					return i;
				}
			}

			return 0;
		}

		// Audio
		public int playSound(GameSoundDefinition sound)
		{
			return Singleton<AudioPlayer>.getInstance().play(sound, this);
		}

		public int playSoundLoop(GameSoundDefinition sound)
		{
			return Singleton<AudioPlayer>.getInstance().playLoop(sound, this);
		}

		public void stopSound(ref int soundId)
		{
			if (soundId != AudioSlot.InvalidId)
			{
				Singleton<AudioPlayer>.getInstance().stopSound(soundId);
				// Resetting the caller's variable turns later calls with it into no-ops.
				soundId = AudioSlot.InvalidId;
			}
		}

		public virtual bool isCloseCameraAvailable()
		{
			return false;
		}

		public virtual float getActionRadius()
		{
			return 0.0f;
		}

		protected Interaction getInteraction<T>()
		{
			if (mInteractions != null)
			{
				for (int i = 0; i < mInteractions.Count; ++i)
				{
					// Returns the first match in insertion order, including subclasses of T.
					if (mInteractions[i] is T)
					{
						return mInteractions[i];
					}
				}
			}

			return null;
		}

		protected bool hasInteraction<T>()
		{
			return getInteraction<T>() != null;
		}
	}
}
