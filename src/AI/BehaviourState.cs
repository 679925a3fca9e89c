using AI;
using UnityEngine;

namespace Serialization
{
    /// <summary>
    /// What the animal states share: play a clip, walk or run to a point, know when it is there.
    /// </summary>
    [System.Serializable]
    public abstract class BehaviourState : FSMState<SmartAI, SmartAI.States>
    {
        protected Vector3 destination;

        protected void Play(string clip)
        {
            if (entity.animation != null && !entity.animation.IsPlaying(clip))
            {
                entity.animation.Play(clip);
            }
        }

        protected void MoveTo(Vector3 point, bool run)
        {
            destination = point;
            entity.navAgent.speed = run ? entity.walkSpeed * entity.runSpeedFactor : entity.walkSpeed;
            entity.navAgent.Resume();
            entity.navAgent.SetDestination(point);
            Play(run ? "run" : "walk");
        }

        protected bool Reached
        {
            get { return Vector3.Distance(entity.selfTransform.position, destination) <= entity.navAgent.stoppingDistance + entity.navAgent.radius; }
        }

        protected float TargetDistance
        {
            get { return Vector3.Distance(entity.selfTransform.position, entity.TargetObject.transform.position); }
        }

        /// <summary>
        /// A living target makes an animal that can attack fight and any other run; a dead one is dropped.
        /// </summary>
        protected bool ReactToTarget()
        {
            if (entity.TargetObject == null)
            {
                return false;
            }
            if (!entity.TargetObject.IsHitable)
            {
                entity.SetTarget(null);
                return false;
            }
            SmartAI.States next = entity.isCanAttack ? SmartAI.States.Attack : SmartAI.States.Run;
            if (next != StateID)
            {
                entity.ChangeState(next);
            }
            return true;
        }
    }
}
