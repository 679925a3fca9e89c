/*
 * A placeable boat that the player can board and steer. Use toggles the seated state and raises
 * OnBoatSeat. It also moves the player to the seat and parents them to it, disables the character
 * controller and switches the animation. While seated, Update feeds joystick axes into
 * RigidbodyMove. RigidbodyMove samples a thrust vector at most once every freq seconds and decays
 * it every frame.
 */
using System;
using UnityEngine;
using GameItems;

public class GameBoat : InteractableBase, PlaceAble
{
    [SerializeField]
    private Transform seatPosition;
    [SerializeField]
    private Rigidbody _rb;
    [SerializeField]
    private float drag = 1.02f;
    [SerializeField]
    private float dragAnegular = 1.015f;
    [SerializeField]
    private float multiply = 10f;
    [SerializeField]
    private readonly float freq = 2f;
    public float multiBoat;
    public float devider = 100;

    private bool state= false;
    private float time;
    private Vector3 translation;



    public void Place(bool state)
    {
        enabled = true;
        GetComponent<BoxCollider>().enabled = false;
        GetComponent<BoxCollider>().enabled = true;
    }

    public override float interactTime
    {
        get { return 1f; }
    }

    public override GameObject icon
    {
        get; set;
    }

    public override bool canInteract
    {
        // The non-short-circuit & evaluates both sides. The result is true only when the boat is
        // active and the placing system's current item equals this object's PlacingItemSystem
        // component.
        get { return gameObject.activeInHierarchy & PlacingItemSystem.Instance.placingItem == gameObject.GetComponent<PlacingItemSystem>(); }
    }

    public override string path
    {
        get
        {
            return IconPath.BoatIcon.ToString();       
        }
    } 

    public static event System.Action<bool> OnBoatSeat;

    void Start () {
		
	}
	
    public override void Use()
    {
        Seat();
    }

    private void Seat()
    {
        // The state flips first, so below, !state means the player has just left the boat.
        state =!state;
        GoogleAnalyticsService.SendEvent("Interface", "Boat Use " + state, "Boating", 1);
        if(OnBoatSeat != null)
        {
            OnBoatSeat(state);
        }
        // On leaving, the player is placed one unit above the seat and unparented. On boarding,
        // the player snaps to the seat and becomes its child, so they move with the boat.
        GALMEZA.Patterns.Singleton<PlayerAnimator>.instance.transform.position = !state ? seatPosition.position + Vector3.up * 1 : seatPosition.position;
        GALMEZA.Patterns.Singleton<PlayerAnimator>.instance.transform.SetParent(!state ?null: seatPosition );
        GALMEZA.Patterns.Singleton<PlayerAnimator>.instance.charMain.charContr.enabled = !state ? true : false;
        GALMEZA.Patterns.Singleton<PlayerAnimator>.instance.charMain.anim.SetInteger("UseGlobalType", !state ? 0 : 1);
        // Quaternion (0,1,0,0) is a 180 degree turn about Y, so the camera faces opposite to the
        // boat's forward.
        if(state)
        SettingsController.Instance.TPCamera.transform.rotation = this.transform.rotation  * new Quaternion(0f, 1f,0f,0f);
        
    }

    void Update () {
        if (!state)
            return;
        RigidbodyMove(CnControls.CnInputManager.GetAxis("Vertical") * Vector3.forward +
                        CnControls.CnInputManager.GetAxis("Horizontal") * Vector3.right);
    }

    public void RigidbodyMove(Vector3 translate)
    {
        float controlInput = translate.sqrMagnitude;

        // The threshold is (0,0,0.5).sqrMagnitude = 0.25. Input such as (0.3,0,0.3) gives 0.18 and
        // is ignored, so stick deflection under 0.5 does nothing.
        if (controlInput < (new Vector3(0, 0, 1) / 2).sqrMagnitude)
            return;
        // Thrust is resampled from input at most once per freq seconds. Between samples the stored
        // translation keeps decaying.
        if (time + freq < Time.timeSinceLevelLoad)
        {
            Debug.Log("Set Translation");
            time = Time.timeSinceLevelLoad;
            translation = translate * multiply;
        }

        var localVelocity = _rb.velocity;
        localVelocity = transform.InverseTransformDirection(localVelocity);
        // Zeroing the local z velocity leaves only sideways and vertical drift, so forward speed
        // each frame comes solely from the force added below.
        localVelocity.z = 0f;
        _rb.velocity = transform.TransformDirection(localVelocity);

        // With full right input and multiply 10, translation.x is 10, so the boat yaws 10/30 ≈
        // 0.33 degrees this frame, and less as x decays.
        transform.Rotate(0f, translation.x / (3f * multiply), 0f);
        _rb.AddForce(-translation.z * transform.forward, ForceMode.VelocityChange);

        // Dividing by dragAnegular and drag every frame decays the thrust geometrically. For
        // example, z = 10 becomes 10/1.02 ≈ 9.80 on the next frame.
        if (translation != Vector3.zero)
            translation.x /= dragAnegular;
        if (translation != Vector3.zero)
            translation.z /= drag;


    }
}
