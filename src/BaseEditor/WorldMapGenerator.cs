/*
 * Editor-time settings for building the world map: a scenes folder, an XML save path, a segment
 * scale, two inspector toggles and lists of segments and game objects. It runs in edit mode and
 * declares only fields.
 */
namespace BaseEditor
{
    using System.Collections.Generic;
    using UnityEngine;

    [ExecuteInEditMode]
    public class WorldMapGenerator : MonoBehaviour
    {
        public const string path = "Assets/_Scenes/WorldMap/";

        public const string savePath = "Assets/StreamingAssets/globalMap.xml";
        [Tooltip("ISLAND PARTS TO SCENE")] [SerializeField] private bool generateScenes;

        public int segmentScale = 100;

        [Tooltip("FULL ISLAND TO SCENE")] [SerializeField] private bool CreateScenes;

        /// <summary>
        /// Private and not marked SerializeField, so Unity does not save this list with the
        /// component and it starts empty on each load.
        /// </summary>
        private List<WorldSegment> worldSegments = new List<WorldSegment>();

        [SerializeField] private List<GameObject> woldGameObjects = new List<GameObject>();
    }
}
