/*
 * Drives a first-person character each frame by reading virtual-stick axes and buttons through
 * CnInputManager, deciding whether the body is grounded, feeding speeds to an Animator, turning
 * the camera and animator root, and moving a CharacterController. Update runs CheckIsGrounded and
 * UpdateAnimator first, then handles jump, input and gravity, so the animator sees the speeds read
 * on an earlier frame. AnimatorUsed chooses both the grounded test and whether horizontal speeds
 * go into the move vector. SetRun, SetCrouch and updateSens pull their values from interface and
 * settings singletons when called.
 */
using UnityEngine;
using CnControls;

[RequireComponent(typeof(AudioSource))]
public class PlayerController : MonoBehaviour
{
    public bool AnimatorUsed = true;
    public bool SimulatePhysics;
    [SerializeField]
    private float rayToGroundLenght = 0.3f;
    [SerializeField] public bool walking;
    [SerializeField] public bool crouching;
    [SerializeField] public bool swiming;

    [SerializeField] private float walkSpeed;
    [SerializeField] private float runSpeed;
    [SerializeField][Range(0.0f, 1.0f)] private float runstepLenghten;
    [SerializeField] private float jumpSpeed;
    [SerializeField] private float stickToGroundForce;
    [SerializeField] private float _gravityMultiplier;
    private float _stepInterval;
    private AudioClip[] _footstepSounds;       
    private AudioClip _jumpSound;              
    private AudioClip _landSound;   
    
    private Camera firstPersonCamera;
    private bool _jump;
    private float _yRotation;
    public CharacterController characterController;
    private bool _previouslyGrounded;
    private Vector3 _originalCameraPosition;
    public float minY = -60f;
    public float maxY = 60f;
    public float sensX = 10f;
    public float sensY = 10f;
    private float _stepCycle;
    private float _nextStep;

    [SerializeField]
    private Rigidbody _rigidBody;

    private Vector3 _moveDir = Vector3.zero;
    public Animator m_Animator;


    private const float k_Half = 0.5f;
    float forwardSpeed;
    float sideSpeed;
    float verticalRotation;
    float horizontalRotation;
    bool my_isGrounded;
    private AudioSource audioSource;

    /// <summary>
    /// Looks up the CharacterController lazily on this object, then its parents, then its children,
    /// caching the first hit in the public field; if none is found it stays null and every later
    /// access searches again.
    /// </summary>
    private CharacterController _characterController
    {
        get
        {
            if (characterController == null)
            {
                characterController = GetComponent<CharacterController>();
            }
            if (characterController == null)
            {
                characterController = GetComponentInParent<CharacterController>();
            }
            if (characterController == null)
            {
                characterController = GetComponentInChildren<CharacterController>();
            }
            return characterController;
        }
        set
        {
            characterController = value;
        }
    }
    /// <summary>
    /// Cached Rigidbody lookup on this object; UpdateAnimator reads its vertical velocity while
    /// airborne, so one must be present there.
    /// </summary>
    private Rigidbody rigidBody
    {
        get
        {
            if (_rigidBody == null)
            {
                _rigidBody = GetComponent<Rigidbody>();
            }
            return _rigidBody;
        }
        set
        {
            _rigidBody = value;
        }
    }
    
    private AudioSource _audioSource
    {
        get
        {
            if(audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
            }
            return audioSource;
        }

        set
        {
            audioSource = value;
        }
    }

    void PlayLandingSound()
    {
        _audioSource.clip = _landSound;
        _audioSource.Play();
        // Pushes the next footstep half a step-cycle unit past the landing so a step sound does
        // not fire on top of it.
        _nextStep = _stepCycle + .5f;
    }

    public void SetRun()
    {
        // Walking is the inverse of the run toggle; GetInput applies its tighter clamps only while
        // walking or swimming.
        walking = !InterfaceController.Instance.runToggle.isOn;
    }
    public void SetCrouch()
    {
        crouching = InterfaceController.Instance.crouchToggle.isOn;
        if (crouching == true)
        {
           
            // Halves the camera follow height on crouch and doubles it on standing, so the two
            // cancel only when calls alternate between the states.
            SimpleFollow.instance.deltaPosition.y /=2;
        }
        else
        {
           
            SimpleFollow.instance.deltaPosition.y *= 2;
        }
        if(AnimatorUsed)
        m_Animator.SetBool("Crouch", crouching);
    }

    private void GetInput()
    {
        forwardSpeed = CnInputManager.GetAxis("Vertical") * walkSpeed;
        sideSpeed = CnInputManager.GetAxis("Horizontal") * walkSpeed;
        // Both look axes are scaled by sensX; pitch accumulates across frames while yaw is a fresh
        // per-frame delta applied in Update.
        verticalRotation -= CnInputManager.GetAxis("MouseTouchY") * sensX * Time.deltaTime;
        horizontalRotation = CnInputManager.GetAxis("MouseTouchX") * sensX * Time.deltaTime;
        // Example: walkSpeed 4 with full forward stick gives 4, inside the -8.5..10 range; a raw 7
        // would also pass here but becomes 5 while walking.
        forwardSpeed = Mathf.Clamp(forwardSpeed, -8.5f, 10);
        sideSpeed = Mathf.Clamp(sideSpeed, -5, 5);
        if (walking || swiming)
        {
            forwardSpeed = Mathf.Clamp(forwardSpeed, -3, 5);
            sideSpeed = Mathf.Clamp(sideSpeed, -3, 3);
        } 
    }

    public void updateSens()
    {
        sensY = SettingsController.Instance.ss.Sensitivity;
        sensX = sensY;
    }
    private void CheckIsGrounded()
    {
        if(AnimatorUsed)
        my_isGrounded = _characterController.isGrounded;
        else
        {
            // On this path grounding is a downward ray from 0.1 units above the animator root,
            // reaching rayToGroundLenght, and the Raycast result is the value kept.
            Ray ray = new Ray(m_Animator.transform.position + Vector3.up * 0.1f, Vector3.down);
            my_isGrounded = Physics.SphereCast(ray, 0.3f, rayToGroundLenght);
            my_isGrounded = Physics.Raycast(ray, rayToGroundLenght);
            Debug.DrawLine(m_Animator.transform.position + Vector3.up * 0.1f, transform.position + Vector3.down * rayToGroundLenght);
        }
       
    }

    [SerializeField]
    void UpdateAnimator()
    {
            if (m_Animator != null)
            {
                m_Animator.SetFloat("Forward", forwardSpeed, 0.1f, Time.deltaTime);
                m_Animator.SetFloat("Turn", sideSpeed, 0.1f, Time.deltaTime);
                m_Animator.SetBool("OnGround", my_isGrounded);
            if (!my_isGrounded)
            {
                // Airborne, Jump receives the rigidbody's vertical velocity.
                m_Animator.SetFloat("Jump", rigidBody.velocity.y);
            }
            float runCycle =
                Mathf.Repeat(
                    m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 1);
            // The sign follows which half of the looping state is playing: normalizedTime 1.3
            // repeats to 0.3, below 0.5, giving +forwardSpeed, while 0.7 gives -forwardSpeed.
            float jumpLeg = (runCycle < k_Half ? 1 : -1) * forwardSpeed;
            if (my_isGrounded)
            {
                m_Animator.SetFloat("JumpLeg", jumpLeg);
            }
            }
        


    }


    private void Start()
    {
        firstPersonCamera = Camera.main;
        // Camera.main must exist at start, since its local position is read immediately.
        _originalCameraPosition = firstPersonCamera.transform.localPosition;
        _stepCycle = 0f;
        _nextStep = _stepCycle / 2f;
    }

    private void Update()
    {
        
        CheckIsGrounded();
        UpdateAnimator();
        Vector3 movement = Vector3.zero;
        if (my_isGrounded)
        {

            // A jump press is latched until a grounded frame consumes it.
            if (!_jump)
            {
                _jump = CnInputManager.GetButtonDown("Jump");
            }

            if (_jump)
            {
                // A jump only sets the vertical component; gravity then reduces it on each
                // airborne frame.
                _moveDir.y = jumpSpeed;
                PlayJumpSound();
                _jump = false;
            }
            // Stick input is read only while grounded, so in the air the last grounded speeds
            // carry over.
            GetInput();
        }
        else
        {
            // With the animator path on, forward speed enters the move vector only in the air; on
            // the ground only the vertical part reaches Move.
            if(AnimatorUsed)
            movement = Vector3.forward * forwardSpeed;
            // Gravity accumulates into _moveDir; with gravity -9.81, multiplier 2 and 0.02 s
            // frames, y drops by about 0.39 each frame.
            _moveDir += Physics.gravity * _gravityMultiplier * Time.deltaTime;
        }

        if (!_previouslyGrounded && my_isGrounded)
        {
            PlayLandingSound();
            // Landing clears the accumulated fall speed so it does not carry into the next fall.
            _moveDir.y = 0f;
        }
        if (_previouslyGrounded != my_isGrounded)
        {
            _previouslyGrounded = my_isGrounded;
        }
        if (m_Animator != null)
        {
        m_Animator.transform.Rotate(0, horizontalRotation, 0);
        }
        // Pitch is held within minY..maxY, by default -60..60 degrees, before the camera rotation
        // is built.
        verticalRotation = Mathf.Clamp(verticalRotation, minY, maxY);

        // Camera yaw adds the same horizontalRotation delta applied to the animator root above to
        // its current local yaw.
        firstPersonCamera.transform.localRotation = Quaternion.Euler(verticalRotation, firstPersonCamera.transform.localRotation.eulerAngles.y + horizontalRotation, 0);
        if (!AnimatorUsed)
        {
            movement += Vector3.right * sideSpeed + Vector3.up * _moveDir.y + Vector3.forward * forwardSpeed;
            // Movement is assembled in local space, turned to world space by this object's
            // rotation, then scaled by deltaTime in Move.
            movement = transform.rotation * movement;
            _characterController.Move(movement * Time.deltaTime);
        }
        else
        {
            movement += Vector3.up * _moveDir.y;
            _characterController.Move(transform.rotation * movement * Time.deltaTime);
        }
    }

    private void PlayJumpSound()
    {
        _audioSource.clip = _jumpSound; 
        _audioSource.Play();
    }

    /// <summary>
    /// Advances the step counter by the controller's speed plus the given speed, scaled by
    /// runstepLenghten when running, and plays a footstep each time it passes _nextStep, scheduling
    /// the next one _stepInterval further on.
    /// </summary>
    private void ProgressStepCycle(float speed)
    {
        Vector3 speedVec = _characterController.velocity;
        if (speedVec.sqrMagnitude > 0 && (sideSpeed / walkSpeed != 0 || forwardSpeed / sideSpeed != 0))
        {
            _stepCycle += (_characterController.velocity.magnitude + (speed * (walking ? 1 : runstepLenghten))) *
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
        if (!my_isGrounded)
        {
            return;
        }
        // Plays slot 1 and then swaps slots 0 and 1, so at least two clips are needed and
        // successive steps alternate between those two sounds.
        int n = 1;
        audioSource.clip = _footstepSounds[n];
        audioSource.PlayOneShot(audioSource.clip);
        _footstepSounds[n] = _footstepSounds[0];
        _footstepSounds[0] = audioSource.clip;
    }
}
