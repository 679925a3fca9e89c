/*
 * Chases and bites the entity's target on each Execute tick: with no living target it goes Idle,
 * beyond attackDistance it runs toward the target, and within that distance it stops, faces the
 * target and attacks.
 */
using AI;
using UnityEngine;

namespace Serialization
{
    /// <summary>
    /// Runs to its target and bites it while in attack distance.
    /// </summary>
    [System.Serializable]
    public class AttackBehaviourState : BehaviourState
    {
        public override SmartAI.States StateID
        {
            get { return SmartAI.States.Attack; }
        }

        public override void Execute()
        {
            if (!ReactToTarget())
            {
                entity.ChangeState(SmartAI.States.Idle);
                return;
            }
            Vector3 targetPosition = entity.TargetObject.transform.position;
            if (TargetDistance > entity.attackDistance)
            {
                MoveTo(targetPosition, true);
                return;
            }
            entity.navAgent.Stop();
            Vector3 look = targetPosition - entity.selfTransform.position;
            // Flattening the direction keeps the turn upright, and the length check skips a
            // near-zero direction, such as when the target stands on the same spot.
            look.y = 0f;
            if (look.sqrMagnitude > 0.0001f)
            {
                entity.selfTransform.rotation = Quaternion.LookRotation(look);
            }
            Play("attack");
            entity.Attack();
        }
    }
}
