/*
 * Player controller that turns UserControl events into swim, run and crouch flags, and turns
 * fishing events into a look lock. LateUpdate starts the jump and swim coroutines. OnAnimatorIK
 * then rotates the cameras, aims the hands along the crosshair ray, moves and turns the character,
 * and weights the limb IK. A non-null jumpEnum or swimEnum marks its coroutine as running and
 * blocks a second start.
 */
using UnityEngine;
using System.Collections;
using GameEvents;
using CnControls;
using GALMEZA.Patterns;

public class PlayerAnimator : Singleton<PlayerAnimator>
{
    bool _canMove = true;
    float Sensetivity = 1;

    /// <summary>
    /// Gates only charMain.Move; CharacterRotate still runs when this is false.
    /// </summary>
    public bool CanMove
    {
        get { return _canMove; }
    }

    void OnEnable()
    {
        UserControl.onSetSwim  += SetSwim;
        UserControl.onSetRun   += SetRun;
        UserControl.onSetCrouch += SetCrouch;

        EventManager.Instance.onStartFishing += OnStartFishingHandler;
        EventManager.Instance.onFinishFishing += OnFinishFishing;

        Physics.gravity = -Vector3.up * 9.81f;
        // camTP must be assigned before enabling.
        UserControl.onChangeSensetivity += camTP.SetSensetivity;
      
    }

    void OnDisable()
    {
        UserControl.onChangeSensetivity -= camTP.SetSensetivity;

        UserControl.onSetSwim   -= SetSwim;
        UserControl.onSetRun    -= SetRun;
        UserControl.onSetCrouch -= SetCrouch;

        EventManager.Instance.onStartFishing -= OnStartFishingHandler;
        EventManager.Instance.onFinishFishing -= OnFinishFishing;

        // Disabling kills the swim and jump coroutines, so LateUpdate may start them again.
        swimEnum = null;
        charMain.jumpEnum = null;
    }

    private bool _canLook = true;
    /// <summary>
    /// Gates camTP.rotCam, and is false from fishing start until fishing finish; completeState is
    /// not used.
    /// </summary>
    public bool CanLook
    {
        get { return _canLook; }
    }

    void OnStartFishingHandler()
    {
        SetCanLook(false);
    }

    void OnFinishFishing(bool completeState)
    {
        SetCanLook(true);
    }

    public void SetCanLook(bool isActive)
    {
        _canLook = isActive;
    }

    public void SetCanMove(bool isActive)
    {
        _canMove = isActive;
    }


    #region  keyboardinput

    void SetSwim(bool value)
    {
        isSwim = value;
    }

    private bool isSwim;

    void SetRun(bool value)
    {
        isRun = value;
    }

    private bool isRun;

    /// <summary>
    /// A value of -1 means not captured yet. The first read stores the controller's full height, so
    /// uncrouching restores it. For example, a height of 2 crouches to 1 and returns to 2.
    /// </summary>
    private float _colliderHeight = -1;

    public float ColliderHeight
    {
        get
        {
            if (_colliderHeight < 0)
            {
                _colliderHeight = charMain.charContr.height;
            }
            return _colliderHeight;
        }
    }

    void SetCrouch(bool value)
    {
        charMain.charContr.height = value == false ? ColliderHeight : ColliderHeight / 2;
        isCrouch = value;
        // While crouched the object is on layer 13; otherwise it is on layer 0.
        gameObject.layer = value == false ? 0 : 13;
    }

    private bool isCrouch;

    #endregion


    public TPCam camTP;
    public FPCam camFP;
    public CharacterMain charMain;

    public Vector3 aimOffset;
    public Vector3 aimOffsetSpear;

    private GameObject newArrow;
    private bool isArrow;
    private bool isAttack;

    #region FootIK
    public Limb[] limbs;
    public float weightIKGain = 0.5f;
    private float weightFloat;
    #endregion

    #region Swim
    private IEnumerator swimEnum = null;
    #endregion

    void LateUpdate()
    {
        if (CnInputManager.GetButton("Jump") && charMain.charContr.isGrounded && charMain.jumpEnum == null)
        {
            charMain.jumpEnum = charMain.JumpEnum();
            StartCoroutine(charMain.jumpEnum);
        }

        if (isSwim && swimEnum == null)
        {
            swimEnum = SwimEnum();
            StartCoroutine(swimEnum);
        }
    }

    public void Teleport()
    {
        RaycastHit hit;

        // Moves to the first non-trigger hit on any layer along the crosshair ray, at any range.
        // With no hit, the position is unchanged.
        if(Physics.Raycast(CrossHairIndicator.Instance.attackRay, out hit, Mathf.Infinity, -1, QueryTriggerInteraction.Ignore))
        {
            transform.position = hit.point;
        }
    }

    // Callback to set the IK position and rotation
    void OnAnimatorIK()
    {
        // The cameras rotate first, so the aim below uses this frame's camera transform.
        camFP.rotCam();

        camTP.deltaTime = Time.deltaTime;
        if (CanLook)
            camTP.rotCam();
        charMain.LookAtIK();

        if (CrossHairIndicator.Instance)
        {
            Ray aimPoint = CrossHairIndicator.Instance.attackRay;
            // The aim point lies five units along the ray.
            Vector3 lookPoint = aimPoint.origin + aimPoint.direction * 5;

            Vector3 relativeLookPoint = camFP.camTrans.InverseTransformPoint(lookPoint);
            Vector3 aimOffsetVector = charMain.anim.GetInteger("AttackGlobalType") != 4 ? aimOffset : aimOffsetSpear;
 
            // The offset shifts with the point's camera-local position. For example, a local x of
            // 0.2 with correctorX -5 adds -1 to x. AttackGlobalType 4 uses the spear offset.
            aimOffsetVector.x += relativeLookPoint.x * correctorX;
            aimOffsetVector.y += relativeLookPoint.y * correctorY;
            lookPoint += camFP.targetTrans.TransformVector(aimOffsetVector);


            if (charMain.anim.GetFloat("RHWeight") > 0 || charMain.anim.GetFloat("LHWeight") > 0)
            {
                // The hand target eases toward the aim point only while either hand weight is
                // positive.
                charMain.targetIKTrans.position = Vector3.Lerp(charMain.targetIKTrans.position, lookPoint, Time.deltaTime * 5);
            }
        }

        // Run gives 1 and crouch gives -1; if both are set, crouch wins.
        int mod = 0;
        if (isRun)
            mod = 1;
        if (isCrouch)
            mod = -1;

        if(CanMove)
            charMain.Move(CnInputManager.GetAxis("Vertical"), CnInputManager.GetAxis("Horizontal"), mod, Time.deltaTime);

        charMain.CharacterRotate(CnInputManager.GetAxis("Vertical"), CnInputManager.GetAxis("Horizontal"), Time.deltaTime, true);

        // The weight is gain * (1 - RHWeight). With a gain of 0.5, RHWeight 0 gives 0.5 and
        // RHWeight 1 gives 0. The weight is 0 while swimming. limbs needs at least two entries.
        weightFloat = !charMain.anim.GetBool("Swim") ? charMain.anim.GetFloat("RHWeight") * -weightIKGain + weightIKGain : 0;
        charMain.MoveLimbTo(limbs[0],weightFloat );

        weightFloat = !charMain.anim.GetBool("Swim") ? charMain.anim.GetFloat("LHWeight") * -weightIKGain + weightIKGain : 0;
        charMain.MoveLimbTo(limbs[1], weightFloat);
    }

    public float correctorX = -5f;
    public float correctorY = -9f;

    #region Swim

    public static float waterLevel
    {
        get
        {
            // The swim surface sits 0.7 below the water level, so a WaterLevel of 10 gives 9.3.
            return GameWater.WaterLevel - 0.7f;
        }
    }

    public float swimOffset = 0.2f;

    private IEnumerator SwimEnum() { charMain.IKBodyWeight = 0;
        charMain.anim.SetBool("Swim", true);

        // Swimming ends on rising above waterLevel or when the controller is disabled.
        while (transform.position.y < waterLevel && charMain.charContr.enabled)
        {
            // The character sinks 0.02 units per second. Input applies only deeper than waterLevel
            // - swimOffset, for example below 9.1. Vertical input moves along the camera's forward
            // direction, and Jump moves up.
            Vector3 charVelocity = -Vector3.up / 50;
            Vector3 tPos = transform.position;
            if (tPos.y < waterLevel - swimOffset)
            {
                if (CnInputManager.GetAxis("Vertical") > 0 )
                    charVelocity += camFP.camTrans.forward;

                if(CnInputManager.GetButton("Jump"))
                    charVelocity += Vector3.up;
            }

            charMain.charContr.Move(charVelocity * Time.deltaTime);
            charMain.IKBodyWeight = charMain.anim.GetFloat("RHWeight") * 0.9f;

            yield return null;
        }

        charMain.anim.SetBool("Swim", false);

        charMain.IKBodyWeight = 0.9f;
        swimEnum = null;
    }
    #endregion
}
