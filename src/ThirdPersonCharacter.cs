/*
 * Drives a Rigidbody character from a movement vector each call to Move. Move first probes for
 * ground and snaps up small steps, then turns the body. It then either handles a jump or adds
 * extra gravity in the air, sizes the capsule for crouching, and passes the state to the animator.
 * While grounded, OnAnimatorMove turns animation root motion into Rigidbody velocity. Swimming
 * skips the ground probe and the crouch logic.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class ThirdPersonCharacter : MonoBehaviour
{
    [SerializeField] float m_MovingTurnSpeed = 360;
    [SerializeField] float m_StationaryTurnSpeed = 180;
    [SerializeField] float m_JumpPower = 12f;
    [Range(1f, 4f)][SerializeField] float m_GravityMultiplier = 2f;
    [SerializeField] float m_RunCycleLegOffset = 0.2f; //specific to the character in sample assets, will need to be modified to work with others
    [SerializeField] public float m_MoveSpeedMultiplier = 1f;
    [SerializeField] float m_AnimSpeedMultiplier = 1f;
    [SerializeField] float m_GroundCheckDistance = 0.1f;
    /// <summary>
    /// Height taken off the standing capsule, and the reach of the step ray in CheckGroundStatus.
    /// </summary>
    [SerializeField] private float m_stepOffset = 0.2f;


    Rigidbody m_Rigidbody;
    /// <summary>
    /// Cleared for 0.2 s after a jump, so CheckGroundStatus cannot ground the body again while it
    /// is still near the floor.
    /// </summary>
    private bool isCheck = true;
    bool m_IsGrounded;
    float m_OrigGroundCheckDistance;
    const float k_Half = 0.5f;
    float m_TurnAmount;
    float m_ForwardAmount;
    Vector3 m_GroundNormal;
    float m_CapsuleHeight;
    Vector3 m_CapsuleCenter;
    CapsuleCollider m_Capsule;
    bool m_Crouching;
    bool m_IsSwim;

    [SerializeField]
    public Animator m_Animator { get; private set; }
    float delay = 0.60F; //in seconds
    float last = 1;
    public AudioSource _audioSource;
    public AudioClip[] leftRightSound;
    int oldLeg = 0;
    int newLeg = 0;

    void Awake()
    {
        m_Animator = GetComponent<Animator>();
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Capsule = GetComponent<CapsuleCollider>();
        // The original capsule size is kept so standing can be restored from fixed values rather
        // than from already changed ones.
        m_CapsuleHeight = m_Capsule.height;
        m_CapsuleCenter = m_Capsule.center;

        // Physics cannot tip the body. Turning comes only from ApplyExtraTurnRotation and the
        // animation.
        m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        m_OrigGroundCheckDistance = m_GroundCheckDistance;
    }

    public void Move(Vector3 move, bool crouch, bool jump, bool swim, bool run)
    {
        m_IsSwim = swim;
        // The world-space input is made local, so x is the turn amount and z the forward amount.
        // The ground check runs before either movement branch because both depend on it.
        move = transform.InverseTransformDirection(move);
        CheckGroundStatus();
        m_TurnAmount = move.x;
        m_ForwardAmount = move.z;

        ApplyExtraTurnRotation();

        if (m_IsGrounded)
        {
            HandleGroundedMovement(crouch, jump);
        }
        else
        {
            HandleAirborneMovement();
        }

        ScaleCapsuleForCrouching(crouch);
        PreventStandingInLowHeadroom();

        // send input and other state parameters to the animator
        UpdateAnimator(move, run);
    }

    void ScaleCapsuleForCrouching(bool crouch)
    {
        if (m_IsSwim)
        {
            return;
        }
        if (m_IsGrounded && crouch != false)
        {
            // The m_Crouching guard makes the halving happen once per crouch instead of shrinking
            // the capsule every frame.
            if (m_Crouching) return;
            m_Capsule.height = m_Capsule.height / 2f;
            m_Capsule.center = m_Capsule.center / 2f;
            m_Crouching = true;
        }
        else
        {
            // Before standing, a sphere of half the radius is cast upward over the full standing
            // height. Any hit keeps the character crouched.
            Ray crouchRay = new Ray(m_Rigidbody.position + Vector3.up * m_Capsule.radius * k_Half, Vector3.up);
            float crouchRayLength = m_CapsuleHeight - m_Capsule.radius * k_Half;
            if (Physics.SphereCast(crouchRay, m_Capsule.radius * k_Half, crouchRayLength, ~0, QueryTriggerInteraction.Ignore))
            {
                m_Crouching = true;
                return;
            }
            // With height 2, centre Y 1 and offset 0.2, the capsule becomes height 1.8 at centre
            // 1.2. Its bottom then sits 0.3 above the feet and its top at 2.1.
            m_Capsule.height = m_CapsuleHeight - m_stepOffset;
            m_Capsule.center = m_CapsuleCenter + Vector3.up * m_stepOffset;
            m_Crouching = false;
        }
    }

    void PreventStandingInLowHeadroom()
    {
        if (m_IsSwim)
        {
            return;
        }
        // prevent standing up in crouch-only zones
        if (!m_Crouching)
        {
            Ray crouchRay = new Ray(m_Rigidbody.position + Vector3.up * m_Capsule.radius * k_Half, Vector3.up);
            float crouchRayLength = m_CapsuleHeight - m_Capsule.radius * k_Half;
            if (Physics.SphereCast(crouchRay, m_Capsule.radius * k_Half, crouchRayLength, ~0, QueryTriggerInteraction.Ignore))
            {
                m_Crouching = true;
            }
        }
    }

    void UpdateAnimator(Vector3 move, bool run)
    {
     
        // Walking scales Forward and Turn to 70%, and running passes them unscaled. The 0.1 s
        // damping smooths each change.
        m_Animator.SetFloat("Forward", m_ForwardAmount * (run == true ? 1f : 0.7f), 0.1f, Time.deltaTime);
        m_Animator.SetFloat("Turn", m_TurnAmount * (run == true ? 1f : 0.7f), 0.1f, Time.deltaTime);
  
        m_Animator.SetBool("Crouch", m_Crouching);
        m_Animator.SetBool("OnGround", m_IsGrounded);
        if (!m_IsGrounded)
        {
            m_Animator.SetFloat("Jump", m_Rigidbody.velocity.y);
        }
        m_Animator.SetBool("Swim", m_IsSwim);
        // calculate which leg is behind, so as to leave that leg trailing in the jump animation
        // (This code is reliant on the specific run cycle offset in our animations,
        // and assumes one leg passes the other at the normalized clip times of 0.0 and 0.5)
        float runCycle;

        // Wraps the base layer's normalized time plus the leg offset into the range 0 to 1. A time
        // of 3.4 plus 0.2 gives 0.6, which is past half, so the leg value is -1 times forward.
        runCycle = Mathf.Repeat(m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime + m_RunCycleLegOffset, 1);


        playStepSound((runCycle < k_Half ? 1 : -1) * m_ForwardAmount);
        if (m_IsGrounded)
        {
            m_Animator.SetFloat("JumpLeg", (runCycle < k_Half ? 1 : -1) * m_ForwardAmount);
        }
    }

    /// <summary>
    /// Receives the signed leg value, not a cycle time. When the leg flag differs from oldLeg and
    /// the delay has passed, the next allowed time is set 0.6 s ahead.
    /// </summary>
    public void playStepSound(float runCycle) {
    if (!m_IsSwim) {
            newLeg = ((runCycle < k_Half) ? 1 : 0);
            if (newLeg != oldLeg && Time.time > last) {
                last = Time.time + delay;
            }
        }
    }

    void HandleAirborneMovement()
    {
        // apply extra gravity from multiplier:
        Vector3 extraGravityForce = (Physics.gravity * m_GravityMultiplier) - Physics.gravity;
        // With multiplier 2, this adds one more gravity, so the body falls at twice normal
        // gravity.
        m_Rigidbody.AddForce(extraGravityForce);

        // While the body rises, the probe shrinks to 0.01, so ground just below a fresh jump is
        // not found. Once falling, the normal distance returns.
        m_GroundCheckDistance = m_Rigidbody.velocity.y < 0 ? m_OrigGroundCheckDistance : 0.01f;
    }



    void HandleGroundedMovement(bool crouch, bool jump)
    {
        // check whether conditions are right to allow a jump:
        if (jump && !crouch )
        {
            // jump!
            if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Grounded") && !m_IsSwim)
            {
                // VelocityChange adds 12 units per second upward directly, whatever the mass.
                // Grounding is cleared, and the ground probe pauses until GroundOff runs 0.2 s
                // later.
                m_Rigidbody.AddForce(Vector3.up * m_JumpPower, ForceMode.VelocityChange);
                m_IsGrounded = false;
                m_Animator.applyRootMotion = false;
                m_GroundCheckDistance = 0.1f;
                isCheck = false;

                Invoke("GroundOff", 0.2f);
            }
        }
    }

    private void GroundOff()
    {
        isCheck = true;
    }

    void ApplyExtraTurnRotation()
    {
        // help the character turn faster (this is in addition to root rotation in the animation)
        float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);
        // The turn rate blends from 180 to 360 degrees per second with the forward amount. Forward
        // 0.5 gives 270, which is then scaled by the turn amount.
        transform.Rotate(0, m_TurnAmount * turnSpeed * Time.deltaTime, 0);
    }


    public void OnAnimatorMove()
    {
        // we implement this function to override the default root motion.
        // this allows us to modify the positional speed before it's applied.
        if (m_IsGrounded && Time.deltaTime > 0)
        {

            Vector3 v = m_Animator.deltaPosition * m_MoveSpeedMultiplier / Time.deltaTime;

            // we preserve the existing y part of the current velocity.
            v.y = m_Rigidbody.velocity.y;
            m_Rigidbody.velocity = v;
        }
    }


    void CheckGroundStatus()
    {
        // While swimming or during the pause after a jump, m_IsGrounded keeps its last value.
        if (this.m_IsSwim)
        {
            return;
        }
        if (!this.isCheck)
        {
            return;
        }
        m_IsGrounded = false;
        m_GroundNormal = Vector3.up;
        m_Animator.applyRootMotion = false;

        // The probe starts 0.1 above the origin and sweeps the capsule radius down by
        // m_GroundCheckDistance. The first hit that is neither a trigger nor this capsule counts
        // as ground and turns root motion on.
        RaycastHit[] hits = Physics.SphereCastAll(transform.position + Vector3.up * 0.1f, m_Capsule.radius,
                                    Vector3.down, m_GroundCheckDistance);

        foreach (var hit in hits)
        {
            if (!hit.collider.isTrigger && hit.collider != m_Capsule)
            {
                m_GroundNormal = hit.normal;
                m_IsGrounded = true;
                m_Animator.applyRootMotion = true;
                break;
            }
        }

        // Step snap: a ray is cast from stepOffset plus 0.4 above the origin down to the origin's
        // height. The first hit in the array moves the character onto that point and cancels its
        // vertical velocity.
        RaycastHit[] hitsStair = Physics.RaycastAll(transform.position + (Vector3.up * m_stepOffset) + Vector3.up * 0.4f, Vector3.down, m_stepOffset + 0.4f, ~0, QueryTriggerInteraction.Ignore);
        foreach (RaycastHit hit in hitsStair)
        {
            transform.position = hit.point;
            Vector3 v = m_Rigidbody.velocity;
            v.y = 0;
            m_Rigidbody.velocity = v;
            break;
        }
    }
}
