using System.Collections;
using AI;
using UnityEngine;

namespace Serialization
{
    /// <summary>
    /// Stops, plays the death clip, lies for a while, then leaves its pack (which spawns a young one) and goes back to the pool.
    /// </summary>
    [System.Serializable]
    public class DieBehaviourState : BehaviourState
    {
        [SerializeField]
        private float corpseTime = 10f;

        public override SmartAI.States StateID
        {
            get { return SmartAI.States.Die; }
        }

        public override void Enter()
        {
            entity.state = StateID.ToString();
            entity.navAgent.Stop();
            entity.SetTarget(null);
            Play("death");
            if (entity.rigidCollider != null)
            {
                entity.rigidCollider.enabled = false;
            }
            entity.StartCoroutine(Dying(entity));
        }

        IEnumerator Dying(SmartAI ai)
        {
            yield return new WaitForSeconds(corpseTime);
            if (ai.spawnSpot != null)
            {
                ai.spawnSpot.Ai.Remove(ai);
                ai.SendMessage("Respawn");
            }
            SmartPool.Instance.Despawn(ai.gameObject);
        }
    }
}
