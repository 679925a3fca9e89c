/*
 * Each frame, moves this object's NavMeshAgent toward target, and does nothing while target is
 * unset. The agent is looked up on first use.
 */
using UnityEngine;
using UnityEngine.AI;

namespace _Scripts
{
    public class SimpleNav : MonoBehaviour
    {
        public Transform target;
        private NavMeshAgent agent;


        private void Update()
        {
            if (!target)
            {
                return;
            }

            if (!agent)
            {
                agent = GetComponent<NavMeshAgent>();
            }

            agent.SetDestination(target.position);
        }
    }
}
