/*
 * Serializable colour and head-prefab sets for one specialization, covered and uncovered, male and
 * female.
 */
using System;
using UnityEngine;

namespace Planetbase
{
    [Serializable]
    public class SpecializationParameters
    {
        public Color MainColor;
        public GameObject[] MaleHeads;
        public GameObject[] FemaleHeads;
        public GameObject[] UncoveredMaleHeads;
        public GameObject[] UncoveredFemaleHeads;
    }
}
