/*
 * Unity component holding an editable array of animation clips.
 */
using UnityEngine;

namespace Planetbase
{
    public class AnimationList : MonoBehaviour
    {
        public AnimationClip[] Animations;
    }
}
