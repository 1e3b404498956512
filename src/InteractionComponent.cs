/*
 * Base for interactions that use a ConstructionComponent, treating mSelectable as that component.
 * init reserves an interaction point index on the component, and that index selects the anchor,
 * the transition points and the transition animations. update ends the interaction when the
 * component stops being operational or the component type's max usage time has passed. Saving
 * writes the index; loading restores it on the component and suppresses the in-transition. destroy
 * puts the component on the character's usage cooldown.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	// Component-related interaction are ones using construction components (structure components).
	public abstract class InteractionComponent : Interaction
	{
		protected int mInteractionPoint;
		protected bool mPlayInTransition = true; // used when loaded from a savegame

		protected InteractionComponent()
		{
		}
		
		protected override void init(Character character, Selectable selectable)
		{
			base.init(character, selectable);

			// Loading bypasses init, so in that case the index is restored through
			// setUsedInteractionPointIndex in deserialize instead.
			mInteractionPoint = getComponent().nextInteractionPointIndex();
		}

		public override void destroy()
		{
			// The cooldown is set before base.destroy removes the interaction's relations.
			getCharacter().setUsageCooldown(getComponent());
			
			base.destroy();
		}

		protected ConstructionComponent getComponent()
		{
			return (ConstructionComponent)mSelectable;
		}

		public override List<CharacterAnimation> getCharacterAnimations(Character character)
		{
			return getComponent().getComponentType().getUsageAnimations();
		}

		public override CharacterAnimation getCharacterAnimationInTransition(Character character)
		{
			return mPlayInTransition ? getComponent().getAnimationInTransition(mInteractionPoint) : null;
		}
		
		public override CharacterAnimation getCharacterAnimationOutTransition(Character character)
		{
			// The out-transition is not suppressed after loading, so a loaded character still
			// plays its exit.
			return getComponent().getAnimationOutTransition(mInteractionPoint);
		}

		public override Transform getAnchorPoint()
		{
			return getComponent().getAnchorPoint(mInteractionPoint);
		}

		public override Transform getTransitionInPoint()
		{
			return mPlayInTransition ? getComponent().getTransitionPoint(mInteractionPoint) : null;
		}

		public override Transform getTransitionOutPoint()
		{
			return getComponent().getTransitionPoint(mInteractionPoint);
		}

		public override bool update(float timeStep)
		{
			if(base.update(timeStep))
				return true;
			if(!getComponent().isOperational())
				return true;

			float maxInteractionTime = getComponent().getComponentType().getMaxUsageTime();
			// A max of 0 or less means no limit; with a max of 30 the interaction ends on the
			// first update where mTime exceeds 30.
			if(maxInteractionTime > 0 && mTime > maxInteractionTime)
				return true;
			return false;
		}

		protected override void serialize(XmlNode parent, string name)
		{
			base.serialize(parent, name);
			// base.serialize appended its node to parent, so LastChild is that node.
			XmlNode node = parent.LastChild;
			Serialization.serializeInt(node, "interaction-point", mInteractionPoint);
		}

		protected override void deserialize(XmlNode node)
		{
			base.deserialize(node);

			mInteractionPoint = Serialization.deserializeInt(node["interaction-point"]);
			getComponent().setUsedInteractionPointIndex(mInteractionPoint);
			mPlayInTransition = false; // in-transition is already played
		}

		public override bool requiresTracksuit()
		{
			return ((ConstructionComponent)mSelectable).hasFlag(ComponentType.FlagRequiresTracksuit);
		}

		public override bool requiresUncoveredHead()
		{
			return ((ConstructionComponent)mSelectable).hasFlag(ComponentType.FlagRequiresUncoveredHead);
		}

		public override Construction getCurrentConstruction()
		{
			return getComponent().getParentConstruction();
		}
	};
}
