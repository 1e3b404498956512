/*
 * Serializable skin and hair colour arrays for one ethnic group.
 */
using System;
using UnityEngine;

namespace Planetbase
{
    [Serializable]
    public class EthnicParameters
    {
        public Color[] SkinColors;
        public Color[] HairColors;
    }
}
