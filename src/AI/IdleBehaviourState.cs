using AI;
using UnityEngine;

namespace Serialization
{
    /// <summary>
    /// Stands for a few seconds, then patrols; a target makes it attack or run.
    /// </summary>
    [System.Serializable]
    public class IdleBehaviourState : BehaviourState
    {
        [SerializeField]
        private float minTime = 2f, maxTime = 6f;
        private float _endTime;

        public override SmartAI.States StateID
        {
            get { return SmartAI.States.Idle; }
        }

        public override void Enter()
        {
            entity.navAgent.Stop();
            Play("idle");
            _endTime = Time.time + Random.Range(minTime, maxTime);
        }

        public override void Execute()
        {
            if (!ReactToTarget() && Time.time > _endTime)
            {
                entity.ChangeState(SmartAI.States.Patrol);
            }
        }
    }
}
