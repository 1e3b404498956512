/*
 * Unity component that holds the character look tables: skin and hair colours for each ethnic
 * group, per-specialization colour and head sets, shared male and female heads, and guest colours.
 * All of it is read through one shared instance that getInstance builds from a prefab.
 */
using System;
using UnityEngine;

namespace Planetbase
{
    public class CharacterDefinitions
        : MonoBehaviour
    {
        [Header("Ethnics")]
        public EthnicParameters WhiteMale;
        public EthnicParameters BlackMale;
        public EthnicParameters AsianMale;
        public EthnicParameters WhiteFemale;
        public EthnicParameters BlackFemale;
        public EthnicParameters AsianFemale;
        [Header("Specializations")]
        public SpecializationParameters Worker;
        public SpecializationParameters Engineer;
        public SpecializationParameters Biologist;
        public SpecializationParameters Medic;
        public SpecializationParameters Guard;
        public SpecializationParameters Guest;
        [Header("Common Heads")]
        public GameObject[] MaleHeads;
        public GameObject[] FemaleHeads;
        [Header("Guest Colors")]
        public Color[] GuestPrimaryColors;
        public Color[] GuestSecondaryColors;

        private static CharacterDefinitions mInstance = null;

        /// <summary>
        /// On the first call this instantiates the PrefabCharacterDefinitions prefab and caches its
        /// CharacterDefinitions component, and later calls return that cached component. If the
        /// cached object has been destroyed, Unity's null check on it is true, so a new copy is
        /// instantiated. If the prefab has no such component, GetComponent gives null and the next
        /// call instantiates again.
        /// </summary>
        public static CharacterDefinitions getInstance()
        {
            if (CharacterDefinitions.mInstance == null)
                CharacterDefinitions.mInstance = UnityEngine.Object.Instantiate<GameObject>(ResourceUtil.loadPrefab("Prefabs/Misc/PrefabCharacterDefinitions")).GetComponent<CharacterDefinitions>();
            return CharacterDefinitions.mInstance;
        }
    }
}
