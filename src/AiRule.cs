/*
 * Shared base for the character AI rules. Each subclass decides in update whether it takes over
 * the character, using the static helpers here to move it. goTarget is the common movement entry.
 * It walks directly when the character and target share a location (and, outside, the same
 * exterior navigation region). Otherwise it routes through goToBestAirlock, which walks to the
 * airlock point chosen by getAirlockTarget and queues the real destination after it. goGetResource
 * and findBuildableToRepair choose what to fetch or fix. The can/has checks gate rules by fitness,
 * load and whether a free bot should take the job instead.
 */
using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// Base class for complex AI rules
    /// </summary>
    public abstract class AiRule
    {
        /// <summary>
        /// Update the AI rule, returning true if the rule is in effect and other rules should not be applied
        /// </summary>
        public abstract bool update(Character character);

        protected AiRule()
        {
        }

        const float AirlockExtraRadius = 2.0f;

        /// <summary>
        /// An interior character aims at the airlock's "entry_point" and any other at its
        /// "exit_point". The arrival radius is a fixed 1 unit rather than one derived from the
        /// radii.
        /// </summary>
        protected static Target getAirlockTarget(Module airlock, Character character)
        {
            Vector3 targetPosition = airlock.getPoint("exit_point").position;
            if (Location.Interior == character.getLocation())
            {
                targetPosition = airlock.getPoint("entry_point").position;
            }
            Target target = new Target(airlock, targetPosition);
            target.setRadius( 1.0f );

            return target;
        }

        /// <summary>
        /// Inside, the airlock search is centred on the destination; otherwise it is centred on the
        /// character. targetSelectable, then finalTarget if given, are queued after the airlock
        /// leg. Returns true whenever an airlock exists, even if no walk is issued because the
        /// character already waits at it. Returns false only when no airlock is found.
        /// </summary>
        protected static bool goToBestAirlock(Character character, Selectable targetSelectable, Selectable finalTarget = null)
        {
            Module airlock = null;
            if (Location.Interior == character.getLocation())
            {
                airlock = Module.findClosestAirlock(character, targetSelectable.getPosition());
            }
            else
            {
                airlock = Module.findClosestAirlock( character, character.getPosition() );
            }
            if (airlock != null)
            {
                // Re-issuing a walk while already queued at this airlock is skipped, but success
                // is still reported so the calling rule keeps control.
                if (false == character.isWaitingForAirlock(airlock))
                {
                    // An equal pair is only logged; the walk below still starts.
                    if( targetSelectable == finalTarget ) {
                        Debug.LogError("goToBestAirlock - Target is the same as final target");
                    }

                    if (finalTarget != null)
                    {
                        character.startWalking(getAirlockTarget(airlock, character), new Selectable[] { targetSelectable, finalTarget });
                    }
                    else
                    {
                        character.startWalking(getAirlockTarget(airlock, character), targetSelectable);
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Goes to the airlock closest to the character with no onward target. The airlock is
        /// refused at 5 or more interactions, and when it is not breathable for a character that
        /// needs oxygen. Refusal returns false so later rules can run.
        /// </summary>
        protected static bool goToNearestAirlock(Character character)
        {
            Module airlock = Module.findClosestAirlock(character, character.getPosition());
            if(airlock != null && airlock.getInteractionCount() < 5 && (airlock.isBreathable() || false == character.requiresOxygen()))
            {
                if (false == character.isWaitingForAirlock(airlock))
                {
                    character.startWalking(getAirlockTarget(airlock, character), (Selectable[])null);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds an available resource of the type near closestPosition and closestLocation, with
        /// emergency passed through, and walks to it with finalTarget queued. Returns false when
        /// none is found, otherwise goTarget's result.
        /// </summary>
        protected static bool goGetResource(Character character, Vector3 closestPosition, Location closestLocation, ResourceType resourceType, Selectable finalTarget, bool emergency = false)
        {
            Resource resource = Resource.findAvailable(character, closestPosition, closestLocation, resourceType, emergency);
            if (resource != null)
            {
                // Arrival radius is the sum of both radii: resource 0.5 and character 0.4 give
                // 0.9. An embedded resource uses its container's parent radius instead.
                float radius = resource.getRadius() + character.getRadius();
                if (resource.isEmbedded())
                {
                    radius = resource.getContainer().getParent().getRadius() + character.getRadius();
                    ConstructionComponent component = resource.getContainer().getParent() as ConstructionComponent;
                    if (component != null)
                    {
                        // A ConstructionComponent holder with a resource point 0 is approached at
                        // that point and rotation; otherwise the radius-based target below is
                        // used.
                        Transform anchorTransform = component.getResourcePoint(0);
                        if (anchorTransform != null)
                        {
                            return goTarget(character, new Target(resource, anchorTransform.position, anchorTransform.rotation), finalTarget, Location.Unknown);
                        }
                    }
                }
                return goTarget(character, new Target(resource, radius), finalTarget, Location.Unknown);
            }

            return false;
        }

        /// <summary>
        /// The arrival radius is the selectable's radius plus the character's, then routing is the
        /// same as for a prepared Target.
        /// </summary>
        protected static bool goTarget(Character character, Selectable targetSelectable, Selectable finalTarget = null, Location overrideLocation = Location.Unknown)
        {
            Target target = new Target(targetSelectable);
            target.setRadius(targetSelectable.getRadius() + character.getRadius());
            return goTarget(character, target, finalTarget, overrideLocation);
        }

        /// <summary>
        /// overrideLocation replaces the target's own location unless it is Unknown, so routing can
        /// follow a build location instead of where the target object sits.
        /// </summary>
        protected static bool goTarget(Character character, Target target, Selectable finalTarget = null, Location overrideLocation = Location.Unknown)
        {
            Selectable targetSelectable = target.getSelectable();
            Location targetLocation = overrideLocation != Location.Unknown ? overrideLocation : target.getLocation();
            if (character.getLocation() == targetLocation)
            {
                if (targetLocation == Location.Exterior)
                {
                    // Direct walking outside needs matching region indices. Target 2 with
                    // character 2 walks; target 2 with character 3 falls through to airlock
                    // routing; target -1 with character 3 fails here. Target -1 with character -1
                    // still walks, because equality is tested first.
                    int targetColorIndex = NavigationGraph.getExteriorColorIndex(target.getPosition());
                    int characterColorIndex = NavigationGraph.getExteriorColorIndex(character.getPosition());

                    if (targetColorIndex == characterColorIndex)
                    {
                        character.startWalking(target, finalTarget);
                        return true;
                    }
                    else if (targetColorIndex == -1)
                    {
                        Debug.LogWarning("Trying to reach isolated target: " + character.getName() + " - " + target);
                        return false;
                    }
                }
                else
                {
                    character.startWalking(target, finalTarget);
                    return true;
                }
            }

            // Reached when locations differ or exterior regions differ. A character already queued
            // at any airlock keeps that trip and the rule still holds control.
            if (character.isWaitingForAirlock())
            {
                return true;
            }

            return goToBestAirlock(character, targetSelectable, finalTarget);
        }

        /// <summary>
        /// A damaged component matching the specialization is preferred, but only if its parent
        /// construction is operational and survivable for this character. Otherwise, and only while
        /// going outside is allowed, a damaged construction is searched. Returns null when neither
        /// is found.
        /// </summary>
        protected static Buildable findBuildableToRepair(Character character)
        {
            Buildable replacementConstruction = null;

            ConstructionComponent component = ConstructionComponent.findDamaged(character, character.getSpecialization());
            if (component != null)
            {
                Construction parent = component.getParentConstruction();
                if (parent.isOperational() && parent.isSurvivable(character))
                {
                    // Component can be repaired
                    replacementConstruction = component;
                }
            }

            if (null == replacementConstruction)
            {
                if (Singleton<SecurityManager>.getInstance().isGoingOutsideAllowed())
                {
                    replacementConstruction = Construction.findDamaged(character, character.getSpecialization());
                }
            }

            return replacementConstruction;
        }

        /// <summary>
        /// Check that nobody is too close bumping into each other
        /// </summary>
        protected bool isFloorClear(Character character, Resource excludeResource)
        {
            // A squared distance under 4 means within 2 units of the nearest character, or of the
            // nearest resource other than excludeResource.
            Character nearestCharacter = Character.findNearestCharacter(character);
            Resource nearestResource = Resource.findNearest(character.getPosition(), excludeResource);
            if ( (nearestCharacter != null && (nearestCharacter.getPosition() - character.getPosition()).sqrMagnitude < 4.0f) ||
                (nearestResource != null && (nearestResource.getPosition() - character.getPosition()).sqrMagnitude < 4.0f) )
            {
                // Walk away from currently blocking item
                Vector3 newPosition = NavigationGraph.getInterior().findNearestNode(character.getPosition() + character.getDirection() * 10.0f, 0).getPosition();
                // The step-aside target is the interior node nearest a point 10 units ahead. It is
                // used only when more than 1 unit away; a closer node means no step is taken, and
                // true lets the caller proceed despite the crowding. false tells callers a walk
                // was started instead.
                if ((newPosition - character.getPosition()).magnitude > 1.0f)
                {
                    Target target = new Target(newPosition, Location.Interior);
                    character.startWalking(target);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// AiRuleGoMine and AiRuleGoOperate read this. AiRuleGoOperate only distinguishes
        /// HighPriorityOnly, so EmptyOnly acts like All there.
        /// </summary>
        public enum Priority
        {
            HighPriorityOnly,
            EmptyOnly,
            All,
        }

        /// <summary>
        /// canBuild below differs only in checking isFitForCriticalWork instead of isFitForWork.
        /// </summary>
        public bool canWork(Character character)
        {
            return character.isFitForWork() && false == character.isLoaded();
        }

        public bool canBuild(Character character)
        {
            return character.isFitForCriticalWork() && false == character.isLoaded();
        }

        /// <summary>
        /// Bots always pass. Other characters pass only when no bot with FlagCarrier is free;
        /// hasMinePriority applies the same rule with FlagMiner.
        /// </summary>
        public bool hasCarryPriority(Character character)
        {
            return character is Bot || false == Bot.anyFree(Specialization.FlagCarrier);
        }

        public bool hasBuildPriority(Character character)
        {
            // Characters for which hasFlag(Specialization.FlagBuilder) is false pass; otherwise bots pass, and others pass
            // only when Bot.anyFree(Specialization.FlagBuilder) is false.
            return false == character.hasFlag(Specialization.FlagBuilder) || character is Bot || false == Bot.anyFree(Specialization.FlagBuilder);
        }

        public bool hasMinePriority(Character character)
        {
            return character is Bot || false == Bot.anyFree(Specialization.FlagMiner);
        }

        /// <summary>
        /// Removes the first six characters, the length of "AIRULE", from the class name, so
        /// AiRuleGoSleep yields "GoSleep".
        /// </summary>
        public override string ToString()
        {
            return GetType().Name.Substring("AIRULE".Length);
        }
    }
}
