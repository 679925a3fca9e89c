/*
 * Switches the player between walking and swimming by checking each frame whether the camera is
 * below a fixed height. On each crossing, SetSwim turns gravity off or on, stops the body, turns
 * the capsule's axis and starts a coroutine. That coroutine blends the swim IK rig's weight toward
 * 1 and the other rigs toward 0, or the reverse.
 */
using System.Collections;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;

namespace Control
{
    public class SwimController : MonoBehaviour
    {
        [SerializeField]
        private Transform _playerCamera;
        [SerializeField]
        private FullBodyBipedIK _swimBiped;
        [SerializeField]
        private List<FullBodyBipedIK> _otherBipeds;

        [SerializeField]
        private Animator _playerAnimator;
        [SerializeField]
        private ThirdPersonCharacter _personController;
        [SerializeField]
        private Rigidbody _rb;
        [SerializeField]
        private CapsuleCollider _playerCapsule;

        /// <summary>
        /// The camera's world Y must be below this value for swimming to start.
        /// </summary>
        [SerializeField]
        private float _swimLevelY = -1;
        [SerializeField]
        private float _activationSpeed = 10;
        /// <summary>
        /// The animator's Swim flag is compared with the camera test, so SetSwim runs once per
        /// crossing and not every frame.
        /// </summary>
        private void Update()
        {
            if (IsCameraUnderwater())
            {
                if (!IsSwim())
                {
                    SetSwim(true);
                }
            }
            else
            {
                if (IsSwim())
                {
                    SetSwim(false);
                }
            }
        }

        private void SetSwim(bool isSwim)
        {
            _rb.useGravity = !isSwim;
            ThirdPersonUserControl.instance.SetSwim(isSwim);
            // Stops any blend that is still running, so two coroutines never push the same weights
            // in opposite directions.
            StopAllCoroutines();
            StartCoroutine(ChangeWeights(isSwim));
            _rb.velocity = Vector3.zero;

            if (isSwim)
            {
                // Capsule direction 2 lays the collider along the local Z axis for a horizontal
                // swimmer. Direction 1 sets it back to the upright Y axis.
                _playerCapsule.direction = 2;
                return;
            }
            _playerCapsule.direction = 1;
        }


        private IEnumerator ChangeWeights(bool isSwim)
        {
            if (isSwim)
            {
                // The loop ends on the swim rig's weight alone. The other rigs are stepped in the
                // same frames toward the opposite value.
                while (_swimBiped.solver.IKPositionWeight < 1)
                {
                    ChangeWeight(ref _swimBiped.solver.IKPositionWeight, 1f, _activationSpeed);
                    for (var i = 0; i < _otherBipeds.Count; i++)
                    {
                        ChangeWeight(ref _otherBipeds[i].solver.IKPositionWeight, 0f, _activationSpeed);
                    }
                    yield return null;
                }
            }
            else
            {
                while (_swimBiped.solver.IKPositionWeight > 0)
                {
                    ChangeWeight(ref _swimBiped.solver.IKPositionWeight, 0f, _activationSpeed);
                    for (var i = 0; i < _otherBipeds.Count; i++)
                    {
                        ChangeWeight(ref _otherBipeds[i].solver.IKPositionWeight, 1f, _activationSpeed);
                    }
                    yield return null;
                }

            }
        }

        /// <summary>
        /// Each frame the weight moves a fixed share of the gap that is left. With deltaTime 0.02
        /// and speed 10 the factor is 0.2, so 0 goes to 0.2, then 0.36, then 0.488.
        /// </summary>
        private void ChangeWeight(ref float ikWeight, float target, float activationSpeed)
        {
            ikWeight = Mathf.Lerp(ikWeight, target, Time.deltaTime * activationSpeed);
        }

        private bool IsSwim()
        {
            // Reads the animator's Swim flag, which ThirdPersonCharacter.UpdateAnimator sets from
            // the swim argument of Move.
            return _playerAnimator.GetBool("Swim");
        }

        private bool IsCameraUnderwater()
        {
            return _playerCamera.transform.position.y < _swimLevelY;
        }

        [ContextMenu("Get others biped controller from this obj")]
        private void GetOthersBipeds()
        {
            // Rebuilds the list from every FullBodyBipedIK under this object, inactive ones
            // included, except the swim rig. With no swim rig assigned, the list is left empty.
            var allBipeds = GetComponentsInChildren<FullBodyBipedIK>(true);
            _otherBipeds = new List<FullBodyBipedIK>();
            if(_swimBiped == null)
            {
                Debug.LogError("Please add swim biped first");
                return;
            }
            foreach (var otherBiped in allBipeds)
            {
                if (otherBiped == _swimBiped)
                {
                    continue;
                }
                _otherBipeds.Add(otherBiped);
            }
        }
    }

    
}
