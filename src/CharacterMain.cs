/*
 * Serializable helper that drives a character through its Animator and CharacterController.
 * JumpEnum lifts the character for 0.25 s at full force and 0.1 s at half force, disabling any
 * NavMeshAgent meanwhile. Move feeds damped animator floats, and CharacterRotate turns only the
 * body's yaw toward targetTrans. LookAtIK and MoveLimbTo call Animator IK setters, which take
 * effect during the IK pass.
 */
using CnControls;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

[Serializable]
public class CharacterMain {

    [HideInInspector]
    public bool isJump;
    public Animator anim;
    public CharacterController charContr;
    public IEnumerator jumpEnum;

    [Range(0, 10)]
    public float sens = 3;
    [Range(0, 20)]
    public float jumpForce = 9;
    Ray ray;
    RaycastHit hit;

    RaycastHit[] hits;
    int hitNum;

    Vector3 newJump;
    // Jump

    public IEnumerator JumpEnum() {
        NavMeshAgent agent = charContr.GetComponent<NavMeshAgent>();
        if(agent)
        agent.enabled = false;
        UserControl.RaiseOnJump ();
        newJump = Vector3.zero;
        float lastTime = Time.time;
        // With jumpForce 9 and a 0.02 s frame, each step moves the character up 0.18 units. The
        // timer uses scaled Time.time.
        while (Time.time - lastTime < 0.25f) {
            newJump.y = jumpForce * Time.deltaTime;
            charContr.Move (newJump);
            yield return new WaitForEndOfFrame ();
        }
        lastTime = Time.time;
        while (Time.time - lastTime < 0.1f) {
            newJump.y = jumpForce / 2 * Time.deltaTime;
            charContr.Move (newJump);
            yield return new WaitForEndOfFrame ();
        }
        if(agent)
        agent.enabled = true;
        newJump = Vector3.zero;
        // Cleared when the jump finishes, so the field is non-null only while a jump runs.
        jumpEnum = null;
    }

    public void Move(float vertInput, float horInput, float stateInput, float deltaTime) {
        // The damp time is 1/sens, so sens 3 smooths each parameter over about 0.33 s.
        anim.SetFloat ("Forward", vertInput, 1 / sens, deltaTime);
        anim.SetFloat ("Strafe", horInput, 1 / sens, deltaTime);
        anim.SetFloat ("State", stateInput, 1 / sens, deltaTime);
    }

    [Range(0, 360)]
    public float luft = 90;
    bool isRotation;
    bool isRot;
    Vector3 oldRot;

    public void CharacterRotate(float vertInput, float horInput, float deltaTime, bool simpleRot = true) {
        if (simpleRot) {
            // LookAt tilts the body fully toward the target. Copying only its yaw back onto the
            // saved angles keeps the body upright.
            oldRot = bodyTrans.eulerAngles;
            bodyTrans.LookAt (targetTrans.position);
            oldRot.y = bodyTrans.eulerAngles.y;
            bodyTrans.eulerAngles = oldRot;
        } else {
            // isRot is true only when there is no movement input.
            isRot = vertInput == 0 && horInput == 0;
            oldRot = bodyTrans.eulerAngles;
            bodyTrans.LookAt (targetTrans.position);
            angleBetween = Mathf.DeltaAngle (bodyTrans.eulerAngles.y, oldRot.y);
            anim.SetFloat ("Rot", angleBetween > 0 ? -1 : 1, 1 / sens, deltaTime);

            angleBetween = Mathf.Abs (angleBetween);
            if (!isRot) {
                // While moving, the yaw eases toward the target. While idle, this method applies
                // no yaw and only sets the turn flags and animator values.
                oldRot.y = Mathf.LerpAngle (oldRot.y, bodyTrans.eulerAngles.y, deltaTime * sens);
            } else if (angleBetween > luft) {
                isRotation = true;
            }

            bodyTrans.eulerAngles = oldRot;

            if (!isRotation) {
                return;
            }

            // The turn ends once the remaining angle in radians is within deltaTime*sens. With
            // sens 3 and a 0.02 s frame, that is 0.06 rad, about 3.4 degrees.
            if (angleBetween * Mathf.Deg2Rad <= deltaTime * sens) {
                isRotation = false;
                isRot = false;
            }

            anim.SetBool ("isRot", isRot);
        }
    }

    [Range(0, 1)]
    public float IKWeight = 1f;
    [Range(0, 1)]
    public float IKBodyWeight = 0.5f;
    [Range(0, 1)]
    public float IKHeadWeight = 0.7f;
    [Range(0, 1)]
    public float IKEyesWight = 0.9f;
    [Range(0, 1)]
    public float IKClamp;
    public Transform bodyTrans;
    public Transform targetTrans;
    public Transform headTrans;
    public Transform targetIKTrans;
    float angleBetween;

    public void LookAtIK() {
        anim.SetLookAtWeight (IKWeight, IKBodyWeight, IKHeadWeight, IKEyesWight, IKClamp);
        anim.SetLookAtPosition (targetIKTrans.position);
    }

    public void MoveLimbTo(Limb limb, float weight) {
        anim.SetIKPositionWeight (limb.limbGoal, weight);
        anim.SetIKPosition (limb.limbGoal, limb.goalTargetTrans.position);

        anim.SetIKRotationWeight (limb.limbGoal, weight);
        anim.SetIKRotation (limb.limbGoal, limb.goalTargetTrans.rotation);

        anim.SetIKHintPositionWeight (limb.limbHint, weight);
        anim.SetIKHintPosition (limb.limbHint, limb.hintTargetTrans.position);
    }
}
