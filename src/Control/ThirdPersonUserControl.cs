/*
 * Turns player input into character movement and camera rotation on each physics step. FixedUpdate
 * reads move and camera axes from CnInputManager, turns the camera pivot and the body, moves the
 * Rigidbody directly while swimming, and then hands the move vector and state flags to
 * ThirdPersonCharacter.Move. The public setters change the swim, run, crouch, aim and sensitivity
 * state that the next step reads. SetControll makes the next step skip input entirely.
 */
using CnControls;
using UnityEngine;

namespace Control
{
    [RequireComponent(typeof(ThirdPersonCharacter))]
    public class ThirdPersonUserControl : MonoBehaviour
    {
        public static ThirdPersonUserControl _instance;

		/// <summary>
		/// Returns the instance set in Awake, or searches the scene when none is assigned yet.
		/// </summary>
		public static ThirdPersonUserControl instance 
		{
			get 
			{
				if(!_instance)
				{
					_instance = FindObjectOfType<ThirdPersonUserControl>();
				}
				return _instance;
			} 
		}

        [SerializeField]
        private Transform m_CameraAxis;
        [SerializeField]
        private Transform FPCamera;

        private Vector3 m_CamForward;
        private Vector3 m_Move;
        /// <summary>
        /// Latched until the next FixedUpdate passes it to Move; it is set from input or through
        /// the Jump property.
        /// </summary>
        private bool m_Jump;

		public ThirdPersonCharacter m_Character { get; private set; }

        [SerializeField]
        private bool crouching;
        [SerializeField]
        private bool swim;

        private Rigidbody _cachedRigidbody;
        private float _moveV;
        private float _moveH;
        private float _camH;
        /// <summary>
        /// Accumulated camera pitch in degrees, kept within cameraMinMaxAngle, whereas _camH holds
        /// only the current step's yaw change.
        /// </summary>
        public float _camV;

        [SerializeField]
        private bool isDebug;
        private bool isAim;
        [HeaderAttribute("Move Axis")]
        [SerializeField]
        public string horizontalAxisMove = "Horizontal";
        [SerializeField]
        public string verticalAxisMove = "Vertical";

        [HeaderAttribute("Rotate Axis")]
        [SerializeField]
        public string horizontalAxisCamera = "MouseTouchX";
        [SerializeField]
        public string verticalAxisCamera = "MouseTouchY";
        [TooltipAttribute("Camera Angles")]
        [SerializeField]
        private Vector2 cameraMinMaxAngle = new Vector2(-45, 60);

        [SerializeField]
        public float Sensetivity = 1;
        [SerializeField]
        private bool run = true;
        /// <summary>
        /// Cleared by SetControll so that exactly one FixedUpdate is skipped before input is read
        /// again.
        /// </summary>
        private bool canControl = true;
        public float aimNear = 1.0f;

        private string targetsList;
        private int i;
        private float changeTime;
        private const int aimSpeed = 10;

        
        public bool Jump
        {
            set { m_Jump = value; }
        }

		void Awake()
		{
			_instance = this;
            _cachedRigidbody = GetComponent<Rigidbody>();
		}

        void Start()
        {
            if (!m_Character)
            {
                // get the third person character ( this should never be null due to require component )
                m_Character = GetComponent<ThirdPersonCharacter>();
            }

            

        }

        public void OnSetAim()
        {
           isAim = !isAim;
        }

        public void SetSensetivity(int value)
        {
            Sensetivity = value; 
        }

        public void SetSwim(bool state)
        {
            swim = state;
        }

        public void SetRun(bool state)
        {
            run = state;
        }

        /// <summary>
        /// Halves or doubles the follow camera's vertical offset, so calls must alternate between
        /// true and false for it to return to its start, e.g. 2 becomes 1 and then 2 again.
        /// </summary>
        public void SetCrouch(bool state)
        {
           
            crouching = state;
            if (crouching)
            {
                SimpleFollow.instance.deltaPosition.y = (SimpleFollow.instance.deltaPosition.y / 2);
            }
            else
                SimpleFollow.instance.deltaPosition.y = (SimpleFollow.instance.deltaPosition.y * 2);
        }

        /// <summary>
        /// The skipped step does not use the stored values. On the step after it the move axes and
        /// _camH are read afresh, while _camV carries on from the given value because it is
        /// adjusted with -=.
        /// </summary>
        public void SetControll(float _moveV, float _moveH, float _camH, float _camV)
        {
          
            this.canControl = false;
            this._moveV = _moveV;
            this._moveH = _moveH;
            this._camH = _camH;
            this._camV = _camV;


        }

        void FixedUpdate()
        {
            if (!canControl)
            {
                canControl = true;
                return;
            }

            Transform trCam = Camera.main.transform.parent;

              

            // Only polled while not already latched, so a jump requested earlier is kept until it
            // is consumed.
            if (!m_Jump)
            {
                m_Jump = CnControls.CnInputManager.GetButtonDown("Jump");
            }
           
            _moveV = CnControls.CnInputManager.GetAxis(verticalAxisMove);
            _moveH = CnControls.CnInputManager.GetAxis(horizontalAxisMove);

            // Pitch accumulates and is clamped; e.g. at 59.9 with an axis of -10, Sensetivity 1
            // and a step of 0.02 s it becomes 60.1 and is clamped to 60.
            _camV -= CnControls.CnInputManager.GetAxis(verticalAxisCamera) * Sensetivity * Time.deltaTime;
            _camH = CnControls.CnInputManager.GetAxis(horizontalAxisCamera) * Sensetivity * Time.deltaTime;

            _camV = Mathf.Clamp(_camV, cameraMinMaxAngle.x, cameraMinMaxAngle.y);

            m_CameraAxis.rotation = Quaternion.Euler(_camV, (m_CameraAxis.rotation.eulerAngles.y + _camH), 0);
            // The body yaw is read after the pivot was set, so it is the new pivot yaw plus _camH
            // again: a pivot at 90 with _camH 2 becomes 92 and the body 94.
            transform.rotation = Quaternion.Euler(0, (m_CameraAxis.rotation.eulerAngles.y + _camH), 0);



            if (swim)
            {
                // In water the velocity is zeroed and the position is moved directly. Holding Jump
                // rises one unit per second; otherwise the move axes push along the first-person
                // camera's forward and right.
                if (_cachedRigidbody.velocity != Vector3.zero)
                {
                    _cachedRigidbody.velocity = Vector3.zero;
                }

                if (CnInputManager.GetButton("Jump"))
                {
                    _cachedRigidbody.position = _cachedRigidbody.position + (Vector3.up * Time.deltaTime);
              
                }
                else
                {   
       
                    _cachedRigidbody.position = _cachedRigidbody.position + ((FPCamera.transform.forward * _moveV + FPCamera.transform.right * _moveH) * Time.deltaTime);
                }

                
            }

            if (isDebug)
            {
                Debug.LogWarning(string.Format("MOVE  _moveH = {0} ; _moveV = {1}", _moveH, _moveV));
                Debug.LogWarning(string.Format("1  camHorizontal = {0} ; camVertical = {1}", _camH, _camV));
                Debug.LogWarning(string.Format("2  camHorizontal = {0} ; camVertical = {1}", CnInputManager.GetAxis(horizontalAxisCamera),
                    CnInputManager.GetAxis(verticalAxisCamera)));

            }

            // calculate move direction
            if (m_CameraAxis != null)
            {
                // The body was just given yaw only, so its forward and right stay horizontal.
                m_Move = _moveV * transform.forward + _moveH * transform.right;
            }
            else
            {
                // we use world-relative directions in the case of no main camera
                m_Move = _moveV * Vector3.forward + _moveH * Vector3.right;
            }

            // pass all parameters to the character control script
            m_Character.Move(m_Move, crouching, m_Jump, swim, run);
            // Cleared after Move so that one press produces one jump.
            m_Jump = false;
        }
    }
}
