/*
 * Moves a first-person character each frame from CnControls axes. The horizontal look axis turns
 * the body and the vertical look axis pitches Camera.main within minY to maxY. The movement axes,
 * scaled by walkSpeed, drive a CharacterController. Vertical speed lives in _moveDir.y: a downward
 * push while grounded, jumpSpeed when a jump() request is pending, and gravity accumulated in the
 * air. While isLock is set, look and movement stop but landing detection still runs.
 */
using UnityEngine;

[RequireComponent(typeof (CharacterController))]
[RequireComponent(typeof (AudioSource))]
public class ModifyFirstPersonController : MonoBehaviour
{
    [SerializeField] private bool _isWalking;
    [SerializeField] private float walkSpeed;
    [SerializeField] private float runSpeed;
    [SerializeField] [Range(0f, 1f)] private float runstepLenghten;

    [SerializeField] private float jumpSpeed;
    [SerializeField] private float stickToGroundForce;
    [SerializeField] private float _gravityMultiplier;

    [SerializeField] private float _stepInterval;
    [SerializeField] private AudioClip[] _footstepSounds; 
    [SerializeField] private AudioClip _jumpSound;           
    [SerializeField] private AudioClip _landSound;  

    private Camera firstPersonCamera;

    private bool _jump;
    private float _yRotation;
    private Vector2 _input;
    private CharacterController _characterController;

    private bool _previouslyGrounded;
    private Vector3 _originalCameraPosition;
    private float _stepCycle;
    private float _nextStep;
    private bool _jumping;

    private Animator _animator;

    private Vector3 _moveDir = Vector3.zero;
    public float minX = -360.0f;
    public float maxX = 360.0f;

    
    public float minY = -45.0f;
    public float maxY = 45.0f;
    
    public float sensX = 10f;
    public float sensY = 10f;

    public bool isLock;
    private float rotationY = 0.0f;
    private float rotationX = 0.0f;
    private float forwardSpeed, sideSpeed;
    private float verticalRotation = 0;
    private float rotationLeftRight;
    public bool testMode;
    
    /// <summary>
    /// Moves the next footstep 0.5 cycle units ahead so a step sound does not follow the landing
    /// sound at once.
    /// </summary>
    private void PlayLandingSound()
    {
        GetComponent<AudioSource>().clip = _landSound;
        GetComponent<AudioSource>().Play();
        _nextStep = _stepCycle + .5f;

    }

    public void lockControl()
    {
        isLock = !isLock;
    }

    public void SetSenstitivity(float sens)
    {
        sensY = sensX = sens;
    }
    // Use this for initialization
    private void Start()
    {
        _animator = GetComponentInChildren<Animator>();
        _characterController = GetComponent<CharacterController>();
        firstPersonCamera = Camera.main;
        _originalCameraPosition = firstPersonCamera.transform.localPosition;
        _stepCycle = 0f;
        _nextStep = _stepCycle/2f;
        _jumping = false;
    }

    public void jump()
    {
        _jump = true;
    }
    private void Update()
    {
        if (testMode)
        {
            // testMode overwrites the serialized speeds on every frame, not once.
            walkSpeed = 20f;
            jumpSpeed = 20f;
        }
        // Walking off a ledge without jumping drops the downward grounding push, so the fall
        // starts from zero vertical speed.
        if (!_characterController.isGrounded && !_jumping && _previouslyGrounded)
        {
            _moveDir.y = 0f;
        }

        if (!_previouslyGrounded && _characterController.isGrounded)
        {
            PlayLandingSound();
            _moveDir.y = 0f;
            _jumping = false;
        }

        _previouslyGrounded = _characterController.isGrounded;



        if (!isLock)
        {
            // Built from the previous frame's speeds, which are set further down; dividing by
            // walkSpeed gives axis values, so forwardSpeed 5 with walkSpeed 5 gives y 1.
            _input = new Vector2(sideSpeed/walkSpeed, forwardSpeed/walkSpeed);
            
            rotationLeftRight = CnControls.CnInputManager.GetAxis("MouseTouchX") * sensX;
            transform.Rotate(0, rotationLeftRight, 0);
            
            // Subtracting makes an upward drag tilt the camera up; this axis is scaled by sensX
            // too, not sensY.
            verticalRotation  -= CnControls.CnInputManager.GetAxis("MouseTouchY") * sensX;
            verticalRotation = Mathf.Clamp(verticalRotation, minY, maxY);

            firstPersonCamera.transform.localRotation = Quaternion.Euler(verticalRotation, 0, 0);

            if (_characterController.isGrounded)
            {
                _moveDir.y = -stickToGroundForce;

                if (_jump)
                {
                    _moveDir.y = jumpSpeed;
                    PlayJumpSound();
                    _jump = false;
                    _jumping = true;
                }
            }
            else
            {
     
                // Gravity accumulates every airborne frame; only the y part of _moveDir feeds the
                // velocity below.
                _moveDir += Physics.gravity*_gravityMultiplier*Time.deltaTime;
            }

            forwardSpeed = CnControls.CnInputManager.GetAxis("Vertical") * walkSpeed;
            sideSpeed = CnControls.CnInputManager.GetAxis("Horizontal") * walkSpeed;
            Vector3 velocity = Vector3.right * sideSpeed + Vector3.up * _moveDir.y + Vector3.forward * forwardSpeed;
            // Rotation by the body turns local velocity into world space, and deltaTime turns it
            // into this frame's displacement for Move: walkSpeed 5 at full forward with deltaTime
            // 0.02 moves 0.1 units.
            velocity = transform.rotation * velocity * Time.deltaTime;

            _characterController.Move(velocity);
            ProgressStepCycle(this.walkSpeed);
            
        }
    }
    
    private void PlayJumpSound()
    {
        GetComponent<AudioSource>().clip = _jumpSound;
        GetComponent<AudioSource>().Play();
    }


    /// <summary>
    /// The cycle grows only while moving with input, by controller speed plus speed, the latter
    /// scaled by runstepLenghten unless _isWalking. With velocity 5, speed 5, walking and deltaTime
    /// 0.02 it gains 0.2 a frame, so with _stepInterval 1 a footstep plays every fifth frame.
    /// </summary>
    private void ProgressStepCycle(float speed)
    {
        if (_characterController.velocity.sqrMagnitude > 0 && (_input.x != 0 || _input.y != 0))
        {
            _stepCycle += (_characterController.velocity.magnitude + (speed*(!_isWalking ? runstepLenghten : 1f)))*
                         Time.deltaTime;
        }

        if (!(_stepCycle > _nextStep))
        {
            return;
        }

        _nextStep = _stepCycle + _stepInterval;

        PlayFootStepAudio();
    }

    private void PlayFootStepAudio()
    {
        if (!_characterController.isGrounded)
        {
            return;
        }
        // With n fixed at 1 the swap below makes clips 0 and 1 alternate: for A, B, C it plays B
        // and leaves B, A, C, then plays A and restores A, B, C. At least two clips must be
        // assigned.
        int n = 1;
        GetComponent<AudioSource>().clip = _footstepSounds[n];
        GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
        // move picked sound to index 0 so it's not picked next time
        _footstepSounds[n] = _footstepSounds[0];
        _footstepSounds[0] = GetComponent<AudioSource>().clip;
    }
}
