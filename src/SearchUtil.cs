/*
 * Picks buildables for character tasks by scanning a collection and keeping the nearest one that
 * passes state and reachability tests, or, in one overload, by filling a sorted list. Elements are
 * cast to Buildable with `as`, so each element must be one. High-priority construction gets a
 * fixed distance bonus so it can win over nearer normal work.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
    public class SearchUtil
    {
        /// <summary>
        /// Returns the nearest buildable still needing materials this character could deliver,
        /// limited to one resource type unless resourceType is null; returns null if none
        /// qualifies.
        /// </summary>
        public static Buildable findAwaitingMaterials<T>(IEnumerable<T> buildables, Character character, ResourceType resourceType)
        {
            float closestDistance = float.MaxValue;
            Buildable closestBuildable = null;
            Vector3 characterPosition = character.getPosition();

            foreach (T buildable in buildables)
            {
                Buildable candidate = buildable as Buildable;

                if (candidate.isAwaitingMaterials())
                {
                    // Check whether is awaiting the resource type
                    ResourceAmounts constructionCosts = candidate.getPredictedPendingConstructionCosts(character);

                    // Candidates with no predicted pending costs for this character are skipped.
                    if (constructionCosts.getCount() > 0)
                    {
                        if (resourceType == null || constructionCosts.containsResourceType(resourceType))
                        {
                            // Check also if it's the closest
                            float distance = (candidate.getPosition() - characterPosition).magnitude;

                            if (candidate.isHighPriorityConstruction())
                            {
                                // Taken off a linear distance, so a high-priority site 520 units
                                // away (score 20) beats a normal one 30 units away.
                                distance -= 500f;
                            }

                            // Reachability is tested only for a candidate that is already closer,
                            // so farther candidates skip that call.
                            if (distance < closestDistance && candidate.calculateBuildLocationReachable())
                            {
                                closestDistance = distance;
                                closestBuildable = candidate;
                            }
                        }
                    }
                }
            }

            return closestBuildable;
        }

        /// <summary>
        /// Adds every reachable buildable awaiting materials, of any resource type, to sortedList
        /// keyed by squared distance, so the caller can read them nearest first.
        /// </summary>
        public static void findAwaitingMaterials<T>(IEnumerable<T> buildables, Character character, SortedList<float, Buildable> sortedList)
        {
            Vector3 characterPosition = character.getPosition();

            foreach (T buildable in buildables)
            {
                Buildable candidate = buildable as Buildable;

                if (candidate.isAwaitingMaterials())
                {
                    ResourceAmounts constructionCosts = candidate.getPredictedPendingConstructionCosts(character);

                    if (constructionCosts.getCount() > 0)
                    {
                        if (candidate.calculateBuildLocationReachable())
                        {
                            float distanceSq = (candidate.getPosition() - characterPosition).sqrMagnitude;

                            if (candidate.isHighPriorityConstruction())
                            {
                                // Here the bonus comes off a squared distance: a high-priority
                                // site 30 units away scores 900 − 500 = 400, the same as a normal
                                // site 20 units away.
                                distanceSq -= 500f;
                            }

                            // SortedList.Add throws when the key is already present, so two
                            // candidates with an identical score can't both be added.
                            sortedList.Add(distanceSq, candidate);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nearest buildable in the given state with at most maxTargets targeters; the bound is
        /// inclusive, so 0 allows only untargeted ones. Squared distances rank the same as
        /// distances without a square root.
        /// </summary>
        public static Buildable find<T>(IEnumerable<T> buildables, Vector3 position, BuildableState state, int maxTargets)
        {
            float closestDistanceSq = float.MaxValue;
            Buildable closestBuildable = null;

            foreach (T buildable in buildables)
            {
                Buildable candidate = buildable as Buildable;

                if (candidate.getState() == state && candidate.getTargeterCount() <= maxTargets)
                {
                    // Check also if it's the closest
                    float distanceSq = (candidate.getPosition() - position).sqrMagnitude;
                    if (distanceSq < closestDistanceSq)
                    {
                        closestDistanceSq = distanceSq;
                        closestBuildable = candidate;
                    }
                }
            }

            return closestBuildable;
        }

        public static Buildable findAwaitingBuilder<T>(IEnumerable<T> buildables, Character character)
        {
            float closestDistanceSq = float.MaxValue;
            Buildable closestBuildable = null;

            foreach (T buildable in buildables)
            {
                Buildable candidate = buildable as Buildable;

                // Only buildables awaiting a builder whose potential user count for this character
                // is zero are considered.
                if (candidate.isAwaitingBuilder() && candidate.getPotentialUserCount(character) == 0)
                {
                    // Check also if it's the closest
                    float distanceSq = (candidate.getPosition() - character.getPosition()).sqrMagnitude;
                    if (distanceSq < closestDistanceSq)
                    {
                        Location location = candidate.getBuildLocation();
                        bool exteriorLocationReachable = true;

                        // Only exterior sites are checked for reachability, and only once they
                        // beat the current best.
                        if (location == Location.Exterior)
                        {
                            exteriorLocationReachable = NavigationGraph.isExteriorLocationReachable(candidate.getPosition());
                        }

                        if (exteriorLocationReachable)
                        {
                            closestDistanceSq = distanceSq;
                            closestBuildable = candidate;
                        }
                    }
                }
            }

            return closestBuildable;
        }
    }
}
