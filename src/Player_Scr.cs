/*
 * Drives a humanoid character's hand and head IK and a follow camera, plus scripted chest-opening
 * motions. Each IK pass, OnAnimatorIK reads weights from animator parameters and aims the hands
 * and head at target transforms. When controls are on, touch axes also rotate camTrans. LateUpdate
 * eases cameraTrans toward the active camera point, which SetCameraPoint picks from camDots. The
 * coroutines turn boxTrans about its local X axis, and OpenChestFull moves the hands from
 * animator-driven weights to weights it fades out itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CnControls;

public class Player_Scr : MonoBehaviour
{
    public Animator anim;

    public Transform RHTarget;
    public Transform LHTarget;
    public Transform LookTarget;
    public Transform boxTrans;
    public Transform cameraTrans;
    public Transform[] camDots;

    /// <summary>
    /// Camera point that LateUpdate eases cameraTrans toward. Start must set it before the first
    /// LateUpdate reads it.
    /// </summary>
    private Transform camAct;

    private IEnumerator crawling;

    private float handWeight, headWeight;
    /// <summary>
    /// Manual hand weights, used only while the matching _IK*Active flag is false.
    /// </summary>
    private float _LHWeight, _RHWeight;

    public Transform camTrans;
    public Transform targetTrans;

    /// <summary>
    /// Lerp factor per second. At 4 and 60 fps, the camera covers about 0.067 of the remaining gap
    /// each frame.
    /// </summary>
    private float camSpeed = 4f;

    [Range(0f, 50f)] public float sens = 3f;
    [Range(-90f, 90f)] public float minLimit = -10f;
    [Range(-90f, 90f)] public float maxLimit = 80f;

    /// <summary>
    /// While true, the hand weight comes from the animator's "WeightHands" parameter. While false,
    /// the manual weight is used.
    /// </summary>
    private bool _IKRHActive = true;
    private bool _IKLHActive = true;
    private bool _isAllowControl;

    public Vector3 offset;

    [SerializeField] private GameObject _chest;
    [SerializeField] private float _minY;
    [SerializeField] private float _maxY;

    private Vector3 newRot;

    private void Start()
    {
        // The camera starts at the first point, so camDots needs at least one entry.
        camAct = camDots[0];
        cameraTrans.SetParent(camDots[0]);
        crawling = Crawling();
    }

    private void OnAnimatorIK()
    {
        handWeight = anim.GetFloat("WeightHands");
        headWeight = anim.GetFloat("WeightHead");

        // The body, head and eye weights are 0.6, 0.8 and 1. The clamp weight is 0.
        anim.SetLookAtWeight(headWeight, .6f, .8F, 1, 0);
        anim.SetLookAtPosition(LookTarget.position);

        if (_IKRHActive)
        {
            SetIK(AvatarIKGoal.RightHand, handWeight, RHTarget);
        }
        else
        {
            SetIK(AvatarIKGoal.RightHand, _RHWeight, RHTarget);
        }

        if (_IKLHActive)
        {
            SetIK(AvatarIKGoal.LeftHand, handWeight, LHTarget);
        }
        else
        {
            SetIK(AvatarIKGoal.LeftHand, _LHWeight, LHTarget);
        }

        if (_isAllowControl)
        {
            RotateHead();
        }
    }

    /// <summary>
    /// The same weight drives position and rotation, so at 1 the hand takes on the target's full
    /// pose.
    /// </summary>
    private void SetIK(AvatarIKGoal goal, float weight, Transform target)
    {
        anim.SetIKPositionWeight(goal, weight);
        anim.SetIKPosition(goal, target.position);
        anim.SetIKRotationWeight(goal, weight);
        anim.SetIKRotation(goal, target.rotation);
    }

    private void RotateHead()
    {
        // newRot keeps its value between calls, so pitch builds up over frames and is clamped each
        // time. Subtracting makes an upward swipe tilt the view the other way.
        newRot.x -= CnInputManager.GetAxis("MouseTouchY") * sens * Time.deltaTime;
        newRot.x = Mathf.Clamp(newRot.x, minLimit, maxLimit);
        // Yaw starts from camTrans's current angle, not from the stored newRot.y.
        newRot.y = camTrans.eulerAngles.y + CnInputManager.GetAxis("MouseTouchX") * sens * Time.deltaTime;
        // eulerAngles.y is in 0..360. Values above 180 are taken as negative, for example 350
        // becomes -10, before clamping to _minY.._maxY.
        if (newRot.y > 180)
        {
            newRot.y = (newRot.y - 360);
        }
        newRot.y = Mathf.Clamp(newRot.y, _minY, _maxY);

        camTrans.eulerAngles = newRot;
    }

    private void LateUpdate()
    {
        // Vector3.Lerp clamps t to 0..1. If deltaTime times camSpeed reaches 1, for example 0.1 s
        // at speed 10, the camera snaps straight to the point.
        cameraTrans.position = Vector3.Lerp(cameraTrans.position, camAct.position, (Time.deltaTime * camSpeed));
        // While controls are on, this method leaves cameraTrans's rotation alone.
        if (!_isAllowControl)
        {
            cameraTrans.rotation = Quaternion.Lerp(cameraTrans.rotation, camAct.rotation, (Time.deltaTime * camSpeed));
        }
    }

    #region Coroutines
    /// <summary>
    /// Timed sequence: walk forward, fire "Up" three times 5 s apart, switch to the second camera
    /// point and raise camSpeed, then tilt the box to -15 degrees at 10 degrees per second, which
    /// takes about 1.5 s.
    /// </summary>
    private IEnumerator Crawling()
    {
        anim.SetFloat("Vert", 1);
        yield return new WaitForSeconds(5f);

        anim.SetTrigger("Up");
        yield return new WaitForSeconds(5f);

        camAct = camDots[1];
        cameraTrans.SetParent(camDots[1]);

        anim.SetTrigger("Up");
        yield return new WaitForSeconds(5f);

        camSpeed = 10;
        anim.SetTrigger("Up");
        yield return new WaitForSeconds(5f);

        var tempAng = 0f;
        // The loop stops on the first frame past -15, so the final angle may overshoot slightly.
        while (tempAng > -15f)
        {
            tempAng -= Time.deltaTime * 10;
            boxTrans.localEulerAngles = Vector3.right * tempAng;
            yield return null;
        }
    }
    #endregion

    #region Custom methods
    public void Move(float value)
    {
        anim.SetFloat("Vert", value);
    }

    public void SetTrigger(AnimatorStateType state)
    {
        // The trigger name is the enum member's name, so the animator needs triggers named exactly
        // like those members.
        anim.SetTrigger(state.ToString());
    }

    public void SetCameraPoint(CameraPointType pointType)
    {
        // The enum value is used as an index, so TwoLegs (2) needs at least three camera points.
        camAct = camDots[(int)pointType];
        cameraTrans.SetParent(camDots[(int)pointType]);
    }

    public float GetDistanceToChest()
    {
        // Straight-line distance from the animator's object to the chest.
        return (anim.transform.position - _chest.transform.position).magnitude;
    }

    public void SetCameraSpeed(float spd)
    {
        camSpeed = spd;
    }

    public void SetRHIKState(bool isActive)
    {
        _IKRHActive = isActive;
    }

    public void SetControls(bool isActive)
    {
        _isAllowControl = isActive;
    }

    /// <summary>
    /// Same -15 degree tilt as the end of Crawling, but at 15 degrees per second, so about one
    /// second. The caller has to start it as a coroutine.
    /// </summary>
    public IEnumerator OpenChest()
    {
        var tempAng = 0f;
        while (tempAng > -15f)
        {
            tempAng -= Time.deltaTime * 15;
            boxTrans.localEulerAngles = Vector3.right * tempAng;
            yield return null;
        }
    }

    /// <summary>
    /// Turns the box to -180 degrees: 25 degrees per second for the first 25 degrees (about 1 s),
    /// then 150 degrees per second (about 1 s more).
    /// </summary>
    public IEnumerator OpenChestFull()
    {
        var tempAng = 0f;
        float speed = 25f;
        while (tempAng > -180f)
        {
            tempAng -= Time.deltaTime * speed;
            if (tempAng < -25f)
            {
                // On the first frame past -25, both hands switch to manual weights that start at
                // 1, so the IK does not jump. Once the flags are false, later frames skip this
                // block.
                if (_IKLHActive && _IKRHActive)
                {
                    _IKLHActive = false;
                    _IKRHActive = false;
                    _RHWeight = 1f;
                    _LHWeight = 1f;
                }
                // Exponential fade toward 0. At 60 fps each frame keeps about 83 percent, so the
                // hands let go within a fraction of a second.
                _LHWeight = Mathf.Lerp(_LHWeight, 0, Time.deltaTime * 10);
                _RHWeight = Mathf.Lerp(_RHWeight, 0, Time.deltaTime * 10);
                speed = 150;
            }
            boxTrans.localEulerAngles = Vector3.right * tempAng;
            yield return null;
        }
    }
    #endregion

    #region Enums
    public enum AnimatorStateType
    {
        Up,
        Down
    }
    public enum CameraPointType
    {
        TPS = 0,
        FPS = 1,
        TwoLegs = 2
    }
    #endregion
}
