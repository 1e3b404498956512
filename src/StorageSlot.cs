/*
 * Models a vertical stack of resources at one position, tracking the stack's height against a
 * maximum. addResource appends a resource, hands it this slot through store, and raises the height
 * by the resource's size.y. removeResource restacks the remaining resources from a base of 0.2 and
 * recomputes the height. The resource list is created lazily on the first add. Serialization
 * writes the position, the maximum height and each resource, and deserialize recreates the
 * resources and feeds them back through addResource.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
    public class StorageSlot
    {
        Vector3 mPosition;
        List<Resource> mResources;
        /// <summary>
        /// Base offset above mPosition where the stack starts; removeResource restarts from the
        /// same 0.2, so both paths agree.
        /// </summary>
        float mHeight = 0.2F;
        /// <summary>
        /// This default applies only to the parameterless constructor, until deserialize overwrites
        /// it.
        /// </summary>
        float mMaxHeight = 2.0F;

        public StorageSlot(Vector3 position, float maxHeight)
        {
            mMaxHeight = maxHeight;

            mPosition = position;
        }

        public StorageSlot()
        {
            // For deserialization
        }

        public void destroy()
        {
            if (mResources != null)
            {
                int count = mResources.Count;
                for (int i = 0; i < count; ++i)
                {
                    // Each stored resource is told to leave storage; the list itself is not
                    // cleared here.
                    mResources[i].removeFromStorage();
                }
            }
        }

        public void addResource(Resource resource)
        {
            if (mResources == null)
            {
                mResources = new List<Resource>();
            }

            mResources.Add(resource);
            // No capacity check happens here, and the resource is not repositioned; space is
            // queried separately through isSpaceAvailable.
            resource.store(this);
            // For example, the base 0.2 plus two resources of size.y 0.5 gives a height of 1.2.
            mHeight += resource.getResourceType().getSize().y;
        }

        public void removeResource(Resource resource)
        {
            // Requires at least one earlier addResource, because mResources stays null until then.
            mResources.Remove(resource);

            // Restacks from the base in list order, so the gap left by the removed resource closes
            // and the resources above it move down.
            float height = 0.2F;
            foreach (Resource remainingResource in mResources)
            {
                remainingResource.setPosition(mPosition + Vector3.up*height);
                height += remainingResource.getResourceType().getSize().y;
            }

            mHeight = height;
        }

        public Vector3 getPosition()
        {
            return mPosition;
        }

        public float getHeight()
        {
            return mHeight;
        }

        public float getMaxHeight()
        {
            return mMaxHeight;
        }

        public bool isSpaceAvailable()
        {
            // Strict comparison, so a height exactly at the maximum counts as full. Because only
            // the current height is compared, a single add can pass the maximum: at max 2.0 and
            // height 1.8, adding size 0.5 gives 2.3.
            return mHeight < mMaxHeight;
        }

        public void serialize(XmlNode parent, string name)
        {
            XmlNode node = Serialization.createNode(parent, name);

            Serialization.serializeVector3(node, "position", mPosition);
            Serialization.serializeFloat(node, "max-height", mMaxHeight);

            if (mResources != null)
            {
                foreach (Resource resource in mResources)
                {
                    resource.serialize(node, "resource");
                }
            }
        }

        public void deserialize(XmlNode node)
        {
            // mHeight is not reset here; the re-added resources build on its current value, which
            // is 0.2 for a slot built with the parameterless constructor.
            mPosition = Serialization.deserializeVector3(node["position"]);
            mMaxHeight = Serialization.deserializeFloat(node["max-height"]);

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "resource")
                {
                    Resource resource = Resource.create(child);
                    addResource(resource);
                }
            }
        }
    }
}
