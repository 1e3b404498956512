/*
 * Exposes the audio mixer groups assigned in a prefab. If no instance exists yet, the prefab is
 * created on the first request. Whichever instance was constructed last becomes the shared one.
 */
using UnityEngine;

namespace Planetbase
{
    public class MixerGroups : MonoBehaviour
    {
        public UnityEngine.Audio.AudioMixerGroup Music;
        public UnityEngine.Audio.AudioMixerGroup Sfx;
        public UnityEngine.Audio.AudioMixerGroup Game;
        public UnityEngine.Audio.AudioMixerGroup Ui;
        public UnityEngine.Audio.AudioMixerGroup Modules;
        public UnityEngine.Audio.AudioMixerGroup Ambient;

        private static MixerGroups mInstance = null;

        public MixerGroups()
        {
            mInstance = this;
        }

        public static MixerGroups getInstance()
        {
            if(mInstance == null)
            {
                mInstance = Object.Instantiate(ResourceUtil.loadPrefab("Prefabs/Misc/PrefabMixerGroups")).GetComponent<MixerGroups>();
            }

            return mInstance;
        }
    }
}
