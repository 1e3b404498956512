/*
 * Holds candidate transformer components together with their distance and the resource types they
 * are predicted to need. The list keeps them sorted from nearest to farthest as they are added.
 */
using System.Collections.Generic;

namespace Planetbase
{
    public class TransformerEntry
    {
        ConstructionComponent mTransformer;
        float mDistance;
        List<ResourceType> mPredictedNeededResources;

        //
        // Constructor
        //
        public TransformerEntry(ConstructionComponent transformer, float distance, List<ResourceType> predictedNeededResources)
        {
            mTransformer = transformer;
            mDistance = distance;
            mPredictedNeededResources = predictedNeededResources;
        }

        //
        // Accessors
        //
        public float getDistance()
        {
            return mDistance;
        }

        public ConstructionComponent getTransformer()
        {
            return mTransformer;
        }

        public List<ResourceType> getPredictedNeededResources()
        {
            return mPredictedNeededResources;
        }
    }

    public class TransformerList
    {
        //
        // Members
        //
        public List<TransformerEntry> mTransformers = new List<TransformerEntry>();

        //
        // Methods
        //
        public int getCount()
        {
            return mTransformers.Count;
        }

        public TransformerEntry getTransformer(int i)
        {
            return mTransformers[i];
        }

        public void add(TransformerEntry entry)
        {
            // Inserts before the first entry that is strictly farther, keeping ascending order. An
            // entry with an equal distance goes after the existing ones, so ties stay in insertion
            // order. For example, adding 5 to [3, 5, 8] gives [3, 5, 5, 8], with the new entry
            // third.
            for (int i = 0; i < mTransformers.Count; ++i) {
                if (entry.getDistance() < mTransformers[i].getDistance()) {
                    mTransformers.Insert(i, entry);
                    return;
                }
            }

            mTransformers.Add(entry);
        }
    }
}
