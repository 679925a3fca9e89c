using AI;
using UnityEngine;

namespace Serialization
{
    /// <summary>
    /// Walks to a random point: around its spawn spot for a leader, close to the leader for the
    /// others of the pack (and for a pet, whose leader is the player); there it idles again.
    /// </summary>
    [System.Serializable]
    public class PatrolBehaviourState : BehaviourState
    {
        public override SmartAI.States StateID
        {
            get { return SmartAI.States.Patrol; }
        }

        public override void Enter()
        {
            Vector3 origin;
            float distance = entity.PatrolDistance;
            if (entity.leader != entity.selfTransform)
            {
                origin = entity.leader.position;
                distance /= 4f;
            }
            else
            {
                origin = entity.spawnSpot != null ? entity.spawnSpot.transform.position : entity.selfTransform.position;
            }
            Vector3 point = entity.NewDestPoint(origin, distance);
            MoveTo(point, false);
            entity.CheckTreeLader(point);
        }

        public override void Execute()
        {
            if (!ReactToTarget() && Reached)
            {
                entity.ChangeState(SmartAI.States.Idle);
            }
        }
    }
}
