using System.Collections.Generic;
using System.Linq;
using AI;
using UnityEngine;

namespace Serialization
{
    /// <summary>
    /// Home of a pack: keeps its animals (Ai), their territory (patrolDistance), chooses their
    /// leader and spawns new ones of activeCreep around it.
    /// </summary>
    public class SmartAIGroup : MonoBehaviour
    {
        public GameObject activeCreep;
        public float patrolDistance = 30f;
        [SerializeField]
        private int startCount = 3;
        public List<SmartAI> Ai = new List<SmartAI>();

        void Start()
        {
            foreach (SmartAI ai in GetComponentsInChildren<SmartAI>())
            {
                ai.spawnSpot = this;
                if (!Ai.Contains(ai))
                {
                    Ai.Add(ai);
                }
            }
            if (Ai.Count == 0 && activeCreep != null)
            {
                SpawnAi(activeCreep, startCount, 1f);
            }
            NewLeader();
        }

        /// <summary>
        /// Spawns count animals of the prefab at random points of the territory, at the given scale (they grow from there); a pack without a prefab only gets a new leader.
        /// </summary>
        public void SpawnAi(GameObject prefab, int count, float scale)
        {
            for (int i = 0; prefab != null && i < count; ++i)
            {
                Vector3 offset = Random.insideUnitSphere * patrolDistance / 2f;
                offset.y = 0f;
                Vector3 position = transform.position + offset;
                GameObject go = SmartPool.Instance.Spawn(prefab, position, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f));
                SmartAI ai = go.GetComponent<SmartAI>();
                ai.spawnSpot = this;
                ai.scale = scale;
                Ai.Add(ai);
                ai.SetActiveCreep(true);
            }
            NewLeader();
        }

        /// <summary>
        /// The first living animal of the pack leads all of it.
        /// </summary>
        public void NewLeader()
        {
            SmartAI leader = Ai.FirstOrDefault(ai => ai != null && ai.gameObject.activeInHierarchy && ai.IsHitable);
            if (leader == null)
            {
                return;
            }
            foreach (SmartAI ai in Ai)
            {
                ai.leader = leader.selfTransform;
            }
        }
    }
}
