/*
 * Wraps one scene object so it can be shown being built. The constructor records the object's
 * local position, its size and a ground-level position. The size is taken from the meshes of the
 * object and all its children, including inactive ones. The position is the centre of the first
 * renderer, with its height set to the terrain floor. Extra objects can be attached as secondary
 * objects. The build direction is fixed by the first non-zero direction a caller suggests and then
 * stays the same.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Planetbase
{
    public class BuildTask
    {
        //
        // Members
        //
        Vector3 mOriginalPosition;
        GameObject mGameObject;
        Vector3 mExtents;
        Vector3 mPosition;
        List<GameObject> mSecondaryObjects = new List<GameObject>();
        Vector3 mBuildDirection = Vector3.zero;

        //
        // Constructors
        //
        public BuildTask(GameObject gameObject)
        {
            mGameObject = gameObject;
            // Kept unchanged so callers can read where the object sat relative to its parent when
            // the task was created.
            mOriginalPosition = gameObject.transform.localPosition;

            // Passing true makes Unity include inactive children, so hidden parts still count
            // toward the extents.
            MeshFilter[] meshFilters = gameObject.GetComponentsInChildren<MeshFilter>(true);
            if (meshFilters == null || meshFilters.Length == 0) Debug.LogError("Object has no mesh filter: " + gameObject.name);

            Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
            if (renderers == null || renderers.Length == 0) Debug.LogError("Object has no renderer filter: " + gameObject.name);

            // mExtents starts at Vector3.zero and grows one axis at a time; for example, mesh
            // extents (1,2,0.5) and (3,1,0.5) give (3,2,0.5). These are the meshes' local-space
            // bounds, so child transforms and scale are not applied.
            for (int i = 0; i < meshFilters.Length; ++i)
                mExtents = Vector3.Max(mExtents, meshFilters[i].sharedMesh.bounds.extents);
            // Renderer bounds are in world space, unlike the mesh bounds above; the height is then
            // replaced so the position sits on the terrain floor.
            mPosition = renderers[0].bounds.center;
            mPosition.y = Singleton<TerrainGenerator>.getInstance().getFloorHeight();
        }

        //
        // Methods
        //
        public void addSecondaryObject(GameObject gameObject)
        {
            mSecondaryObjects.Add(gameObject);
        }

        public int getSecondaryObjectCount()
        {
            return mSecondaryObjects.Count;
        }

        public GameObject getSecondaryObject(int i)
        {
            return mSecondaryObjects[i];
        }

        //
        // Accessors
        //
        public GameObject getGameObject()
        {
            return mGameObject;
        }

        public Vector3 getExtents()
        {
            return mExtents;
        }

        public Vector3 getPosition()
        {
            return mPosition;
        }

        public Vector3 getOriginalPosition()
        {
            return mOriginalPosition;
        }

        public Vector3 getBuildDirection(Vector3 suggestedDirection)
        {
            // Choose a build direction based from the initial suggestion
            if (mBuildDirection == Vector3.zero)
            {
                mBuildDirection = suggestedDirection;
            }
            return mBuildDirection;
        }
    }
}
