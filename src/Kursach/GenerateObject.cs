/*
 * Serializable settings for one group of generated objects: its prefabs, bounds named waterLine
 * and mountainsLine, a density per square meter and a normalize flag.
 */
using UnityEngine;
using System;

namespace Kursach
{
    [Serializable]
    public class GenerateObject
    {
        [Space(8)]public string name;

        [Space(10)]
        public GameObject[] prefabs;

        [Space(8)]
        public float waterLine = 2f;
        public float mountainsLine = float.PositiveInfinity;
        public float DPM = 0.001f; //density per square meter
        public bool normalize = true;
    }
}
