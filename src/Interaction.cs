using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	// An interaction describes pair of characters interaction with each other or the designated part of the environment.
	// Interactions are created on the fly (e.g. when character needs to interact with something).
	// Examples:
	//	- character A is grabbing character B and shooting at him, or punching him;
	//	- character A is repairing generator
	//	- character A is consuming food
	//	- character A is operating vending machine
	//	- etc.
	public abstract class Interaction
	{
		protected Character mCharacter;
		protected Selectable mSelectable;
		protected float mTime;

		/// <summary>
		/// Interactions queued by destroyDeferred or by a finished update; destroyed together at
		/// the end of updateAll, after every interaction has been updated.
		/// </summary>
		private static List<Interaction> mPendingDestruction = new List<Interaction>();
		/// <summary>
		/// Registry of live interactions, filled by postInit and emptied by destroy. updateAll,
		/// serializeAll and destroyAll all walk this list.
		/// </summary>
		private static List<Interaction> mInteractions = new List<Interaction>();

		public Interaction()
		{
		}

		/// <summary>
		/// Order matters: init sets the parties before postInit registers them on the character,
		/// the selectable and the global list.
		/// </summary>
		public static Interaction create<T>(Character character, Selectable selectable) where T : Interaction, new()
		{
			Interaction interaction = new T();
			interaction.init(character, selectable);
			interaction.postInit();
			return interaction;
		}

		/// <summary>
		/// The type name stored in the save must match a class in the Planetbase namespace that has
		/// a parameterless constructor. deserialize then takes the place of init.
		/// </summary>
		public static Interaction create(string typeName, XmlNode xmlNode)
		{
			Type type = Type.GetType("Planetbase." + typeName);
			Interaction interaction = (Interaction)Activator.CreateInstance(type);
			interaction.deserialize(xmlNode);
			interaction.postInit();
			return interaction;
		}

		protected virtual void init(Character character, Selectable selectable)
		{
			mCharacter = character;
			mSelectable = selectable;
		}
		
		protected virtual void serialize(XmlNode parent, string name)
		{
			// Subclasses that append child nodes find this element as parent.LastChild, so nothing
			// may be added to parent after this call.
			XmlNode node = Serialization.createNode(parent, name, GetType().Name);
			Serialization.serializeSelectable(node, "character", mCharacter);
			if(mSelectable != null)
				Serialization.serializeSelectable(node, "selectable", mSelectable);
		}
		
		protected virtual void deserialize(XmlNode node)
		{
			mCharacter = (Character)Serialization.deserializeSelectable(node["character"]);
			if(node["selectable"] != null)
				mSelectable = Serialization.deserializeSelectable(node["selectable"]);
		}

		// Post-initialization step. Allocates required resources and relations (e.g. register interaction at character/selectable)
		protected virtual void postInit()
		{
			mCharacter.addInteraction(this);
			if(mSelectable != null)
				mSelectable.addInteraction(this);

			mInteractions.Add(this);
		}

		// Deallocate resources and remove relations
		public virtual void destroy()
		{
			// A destroyed party is skipped, so tearing down an interaction never touches an object
			// that has already gone away.
			if(!mCharacter.isDestroyed())
				mCharacter.removeInteraction(this);
			
			if(mSelectable != null && !mSelectable.isDestroyed())
				mSelectable.removeInteraction(this);

			mInteractions.Remove(this);
		}

		// destroy interaction in the next update
		public void destroyDeferred()
		{
			mPendingDestruction.Add(this);
		}
		
		/// <summary>
		/// Returns true once the interaction is over. Time accumulates first, so subclasses read an
		/// mTime that already includes this step.
		/// </summary>
		public virtual bool update(float timeStep)
		{
			// mTime is not serialized here, so after a load it starts again from zero.
			mTime += timeStep;
			// interaction ends if character or selectable is missing or dead.
			if (mCharacter == null || mCharacter.isDead() || mCharacter.isDestroyed())
				return true;
			if (mSelectable != null && mSelectable.isDestroyed())
				return true;
			return false;
		}
		
		// returns other (not the provided one) part of the interaction parties
		public Selectable getOther(Selectable selectable)
		{
			return mCharacter == selectable ? mSelectable : mCharacter;
		}

		// returns a list of character animations used for controlling character's animations
		public virtual List<CharacterAnimation> getCharacterAnimations(Character character)
		{
			return null;
		}
		
		public virtual CharacterAnimation getCharacterAnimationInTransition(Character character)
		{
			return null;
		}

		public virtual CharacterAnimation getCharacterAnimationOutTransition(Character character)
		{
			return null;
		}
		
		public virtual Transform getAnchorPoint()
		{
			return null;
		}

		public virtual Transform getTransitionInPoint()
		{
			return null;
		}

		public virtual Transform getTransitionOutPoint()
		{
			return null;
		}
		
		public virtual string getDescription()
		{
			string description = null;
			if(Singleton<DebugManager>.getInstance().showExtraDescriptionInfo())
				description = GetType().Name + ", Time: " + mTime.ToString("0.0") + "\n";
			return description;
		}

		public virtual string getPassiveDescription()
		{
			return StringList.get("being_used", mCharacter.getName());
		}

		public Character getCharacter()
		{
			return mCharacter;
		}

		public Selectable getSelectable()
		{
			return mSelectable;
		}

		public virtual Construction getCurrentConstruction()
		{
			return null;
		}

		public virtual bool isRestoreStatusInteraction()
		{
			return false;
		}

		public virtual bool requiresTracksuit()
		{
			return false;
		}

		public virtual bool requiresUncoveredHead()
		{
			return false;
		}

		public static void updateAll(float timeStep)
		{
			// The count is captured up front, so interactions created by an update this frame are
			// first updated next frame.
			int interactionCount = mInteractions.Count;
			for(int i = 0; i < interactionCount; ++i)
			{
				Interaction interaction = mInteractions[i];
				if(interaction.update(timeStep))
					mPendingDestruction.Add(interaction);
			}
			
			// Destruction happens only after the whole update pass. If destroy ran inside the
			// first loop, removing from mInteractions would shift the indices being iterated.
			int pendingCount = mPendingDestruction.Count;
			for(int i = 0; i < pendingCount; ++i)
				mPendingDestruction[i].destroy();
			mPendingDestruction.Clear();
		}

		public static void destroyAll()
		{
			// Only clears the registry. No destroy runs, so characters and selectables keep their
			// own references.
			mInteractions.Clear();
		}

		public static void serializeAll(XmlNode rootNode, string name)
		{
			XmlNode node = Serialization.createNode(rootNode, name, null);
			foreach(Interaction interaction in mInteractions)
			{
				// Save only interactions involving characters and other selectables
				if(!interaction.getCharacter().isDestroyed())
				{
					Selectable selectable = interaction.getSelectable();
					if(selectable == null || !selectable.isDestroyed())
						interaction.serialize(node, "interaction");
				}
			}
		}

		public static void deserializeAll(XmlNode node)
		{
			if(node != null)
			{
				foreach(XmlNode childNode in node.ChildNodes)
				{
					if(childNode.Name == "interaction")
						create(Serialization.deserializeType(childNode), childNode);
				}
			}
		}
	}
}
