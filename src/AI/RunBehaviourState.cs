/*
 * Flees from the entity's target. Enter, and each arrival at the current flee point, asks
 * NewDestPoint for a point one reactionDistance straight away from the target, within four agent
 * radii, and runs there. Once the target is dead, gone or beyond 1.5 times reactionDistance, the
 * target is cleared and the animal goes Idle.
 */
using AI;
using UnityEngine;

namespace Serialization
{
    /// <summary>
    /// Runs away from its target until it is out of reaction distance.
    /// </summary>
    [System.Serializable]
    public class RunBehaviourState : BehaviourState
    {
        public override SmartAI.States StateID
        {
            get { return SmartAI.States.Run; }
        }

        public override void Enter()
        {
            RunAway();
        }

        public override void Execute()
        {
            // For example, with reactionDistance 10 it gives up once the target is more than 15
            // away.
            if (!ReactToTarget() || TargetDistance > entity.reactionDistance * 1.5f)
            {
                entity.SetTarget(null);
                entity.ChangeState(SmartAI.States.Idle);
            }
            else if (Reached)
            {
                RunAway();
            }
        }

        void RunAway()
        {
            if (entity.TargetObject == null)
            {
                return;
            }
            Vector3 away = entity.selfTransform.position - entity.TargetObject.transform.position;
            away.y = 0f;
            MoveTo(entity.NewDestPoint(entity.selfTransform.position + away.normalized * entity.reactionDistance, entity.navAgent.radius * 4f), true);
        }
    }
}
