/*
 * Carries resources to transformers under their manufacture limit. For each one, it tries the
 * predicted needed types in turn, starting at the type with the highest count.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Planetbase
{
    public class AiRuleGoLoadResourcesForTransformers : AiRule
    {
        public AiRuleGoLoadResourcesForTransformers()
        {
        }

        public override bool update(Character character)
        {
            if (hasCarryPriority(character) && canBuild(character))
            {
                TransformerList transformers = ConstructionComponent.findTransformers(character);
                for (int i = 0; i < transformers.getCount(); ++i)
                {
                    TransformerEntry entry = transformers.getTransformer(i);
                    // Transformers at or over their limit are skipped entirely.
                    if (Singleton<ManufactureLimits>.getInstance().isUnderLimit(entry.getTransformer()))
                    {
                        List<ResourceType> predictedNeededResources = entry.getPredictedNeededResources();
                        // The loop index is rotated to start there: 3 types with the highest at
                        // index 1 are tried in the order 1, 2, 0.
                        int highestCountResourceIndex = Resource.getHighestCountResourceIndex(predictedNeededResources);
                        for (int j = 0; j < predictedNeededResources.Count; ++j)
                        {
                            ResourceType resourceType = predictedNeededResources[(j + highestCountResourceIndex) % predictedNeededResources.Count];
                            // The transformer's position and Interior location centre the resource
                            // search, and the transformer is queued as the final target.
                            if (goGetResource(character, entry.getTransformer().getPosition(), Location.Interior, resourceType, entry.getTransformer()))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
