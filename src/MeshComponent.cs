/*
 * Stores a mesh and a smoothing flag on a game object. Both fields are serialized, so they are
 * kept when the object is saved in a scene or prefab.
 */
using UnityEngine;

namespace Planetbase
{
    public class MeshComponent : MonoBehaviour
    {
        [SerializeField]
        private bool mSooth;

        [SerializeField]
        private Mesh mMesh;

        public void setMesh(Mesh mesh, bool smooth)
        {
            mMesh = mesh;
            mSooth = smooth;
        }

        public bool isSmooth()
        {
            return mSooth;
        }

        public Mesh getMesh()
        {
            return mMesh;
        }
    }
}
