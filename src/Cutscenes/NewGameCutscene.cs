using System.Collections;
using HelperSystem;
using UnityEngine;
using System.Collections.Generic;
using GameItems;

namespace Cutscenes
{
    public class NewGameCutscene : AbstractCutscene
    {
        bool _cachedHelperState = false;

        [SerializeField]
        private Player_Scr _cutscenePlayer;
        [SerializeField]
        private Transform _chestPlayerPos;
        [SerializeField]
        private float _distanceToChest = 2f;
        [SerializeField]
        private GameObject _fakeChestWithLoot;
        [SerializeField]
        private GameObject _fakeCanvas;


        private GameObject _gamePlayer;
        /// <summary>
        /// Start time of the current SlowDownMovement run; it is reset by each call.
        /// </summary>
        private float _moveTimer;
        /// <summary>
        /// Polled by each phase's WaitUntil and cleared by OnHelperStageComplete.
        /// </summary>
        private bool _waitForTutorComplete = true;
        private IEnumerator _mainIE;

        private void Start()
        {
            Run();
        }

        public Vector3 GetPlayerPosition()
        {
            // Reads the animator's transform, which can differ from the root transform.
            return _cutscenePlayer.anim.transform.position;
        }

        void OnEnable()
        {
            // Subscribes to every helper stage completion, whatever its message type.
            HelperController.Instance.OnCompleteAction += OnHelperStageComplete;
        }

        void OnDisable()
        {
            HelperController.Instance.OnCompleteAction -= OnHelperStageComplete;
        }

        void OnHelperStageComplete(HelperMessageType messageType)
        {
            // The message type is ignored, so any completion ends the current wait.
            _waitForTutorComplete = false;
        }

        public override void Pause()
        {
        }

        public override void Resume()
        {
        }

        public override void Run()
        {
            // Clears helper tutorial state before the first phase reports its event.
            CheckHelper();

            InterfaceController.Instance.gameCanvas.SetActive(false);

            _waitForTutorComplete = true;

            // The real player is the parent of the PlayerStats object; it stays inactive until
            // Complete.
            _gamePlayer = PlayerStats.instance.transform.parent.gameObject;
            _gamePlayer.SetActive(false);
            _mainIE = MainCoroutine();
            StartCoroutine(_mainIE);
        }

        public override void Run(object data)
        {
        }

        public override void Stop(bool callComplete)
        {
        }

        /// <summary>
        /// Each yield return StartCoroutine waits for the nested coroutine, so the phases run
        /// strictly one after another.
        /// </summary>
        IEnumerator MainCoroutine()
        {
            DevToDev.Analytics.Tutorial(DevToDev.TutorialState.Start);
            SetFakeCanvasState(true);

            yield return StartCoroutine(PlayerComesFromWater());
            yield return StartCoroutine(MovementTutorial());
            yield return StartCoroutine(MoveToChest());
            yield return StartCoroutine(PutHandOnChest());
            yield return StartCoroutine(OpenTutorial());

            yield return StartCoroutine(StandUp());


            yield return new WaitForSeconds(3);

            Complete();
        }

        IEnumerator CorrectPlayerPos()
        {
            while ((_cutscenePlayer.transform.position - _chestPlayerPos.position).magnitude > 0.1f)
            {
                _cutscenePlayer.transform.position = Vector3.Lerp(_cutscenePlayer.transform.position, _chestPlayerPos.position, Time.deltaTime * 10);
                yield return null;
            }
        }

        bool IsMovementTutorComplete()
        {
            float vertical = CnControls.CnInputManager.GetAxis("Vertical");
            _cutscenePlayer.Move(Mathf.Clamp(vertical, 0, 1));

            return !_waitForTutorComplete;
        }

        bool IsLookTutorComplete()
        {
            return !_waitForTutorComplete;
        }

        bool IsPickupTutorialComplete()
        {
            return !_waitForTutorComplete;
        }

        void SetFakeCanvasState(bool isActive)
        {
            _fakeCanvas.SetActive(isActive);
        }

        /// <summary>
        /// Walks out for 5 s and stands up, then switches to the first-person camera and eases
        /// movement to zero over 2 s before showing the game canvas.
        /// </summary>
        IEnumerator PlayerComesFromWater()
        {
            _cutscenePlayer.Move(1f);
            yield return new WaitForSeconds(5);
            _cutscenePlayer.SetTrigger(Player_Scr.AnimatorStateType.Up);
            yield return new WaitForSeconds(3);



            _cutscenePlayer.SetCameraPoint(Player_Scr.CameraPointType.FPS);
            _cutscenePlayer.SetTrigger(Player_Scr.AnimatorStateType.Up);
            yield return SlowDownMovement(2f, 0f);
            _cutscenePlayer.SetCameraSpeed(10);
            InterfaceController.Instance.gameCanvas.SetActive(true);

        }

        IEnumerator MovementTutorial()
        {
            HelperController.Instance.EventListener.ReportEvent(HelperEventType.TutorialPhase1);
            DevToDev.Analytics.Tutorial(1);

            // WaitUntil calls IsMovementTutorComplete every frame, so movement input is applied
            // for as long as the wait lasts.
            yield return new WaitUntil(() => IsMovementTutorComplete());
           _waitForTutorComplete = true;
        }

        IEnumerator MoveToChest()
        {
            _cutscenePlayer.SetTrigger(Player_Scr.AnimatorStateType.Down);
            InterfaceController.Instance.gameCanvas.SetActive(false);
            yield return new WaitForSeconds(2);
            _cutscenePlayer.SetCameraSpeed(4);
            _cutscenePlayer.SetCameraPoint(Player_Scr.CameraPointType.TwoLegs);
            yield return new WaitForSeconds(1);
            yield return SlowDownMovement(0.5f, 1);
            _cutscenePlayer.SetTrigger(Player_Scr.AnimatorStateType.Up);
            // Walks at full speed until the chest is within _distanceToChest.
            while (_cutscenePlayer.GetDistanceToChest() > _distanceToChest)
            {
                _cutscenePlayer.Move(1);
                yield return null;
            }
            yield return SlowDownMovement(0.5f, 0f);
            _cutscenePlayer.SetTrigger(Player_Scr.AnimatorStateType.Up);
            yield return new WaitForSeconds(1);
            yield return CorrectPlayerPos();
            yield return new WaitForSeconds(0.5f);
            _cutscenePlayer.SetCameraPoint(Player_Scr.CameraPointType.FPS);
            _cutscenePlayer.SetCameraSpeed(5);
            InterfaceController.Instance.gameCanvas.SetActive(true);
            // Controls are on only for the look phase and are turned off again once it completes.
            _cutscenePlayer.SetControls(true);
            HelperController.Instance.EventListener.ReportEvent(HelperEventType.TutorialPhase2);
            DevToDev.Analytics.Tutorial(2);
            _cutscenePlayer.cameraTrans.GetComponent<Camera>().fieldOfView = 90;
            yield return new WaitUntil(() => IsLookTutorComplete());
            _waitForTutorComplete = true;
            _cutscenePlayer.SetControls(false);
        }

        IEnumerator PutHandOnChest()
        {
            _cutscenePlayer.SetRHIKState(true);
            yield return new WaitForSeconds(1);
        }

        IEnumerator OpenTutorial()
        {
            InterfaceController.Instance._playerControls.use.SetActive(true);
            HelperController.Instance.EventListener.ReportEvent(HelperEventType.TutorialPhase3);
            DevToDev.Analytics.Tutorial(3);
            // The handler unsubscribes itself, so only the first use press is handled.
            UserControl.onUse += UserControl_onUse;
            yield return new WaitUntil(()=> IsPickupTutorialComplete());
            _waitForTutorComplete = true;
        }

        IEnumerator StandUp()
        {
            // Chest opening is started without waiting; MainCoroutine's 3-second pause covers it.
            StartCoroutine(_cutscenePlayer.OpenChestFull());
            _cutscenePlayer.SetTrigger(Player_Scr.AnimatorStateType.Up);
            yield return null;
        }

        void UserControl_onUse()
        {
            UserControl.onUse -= UserControl_onUse;
            // GetComponent returns null if the chest has no IInteractable, and then the tutorial
            // use is skipped.
            var interactive = _fakeChestWithLoot.GetComponent<IInteractable>();
            if (interactive != null)
            {
                interactive.TutorialUse();
            }
            InterfaceController.Instance._playerControls.use.SetActive(false);
        }

        /// <summary>
        /// Each frame moves the animator's Vert value a deltaTime fraction toward targetValue. From
        /// 1 toward 0 at 60 fps over 2 s this gives about 0.13, so the target is not reached
        /// exactly.
        /// </summary>
        IEnumerator SlowDownMovement(float time, float targetValue)
        {
            _moveTimer = Time.time;
            float m;
            while (Time.time - _moveTimer < time)
            {
                m = Mathf.Lerp(_cutscenePlayer.anim.GetFloat("Vert"), targetValue, Time.deltaTime);
                _cutscenePlayer.Move(m);
                yield return null;
            }
        }

        protected override void Complete()
        {
			PlayerStats.instance.transform.position = _cutscenePlayer.transform.position;
			PlayerStats.instance.transform.rotation = _cutscenePlayer.transform.rotation;
			PlayerAnimator.Instance.camTP.newRot.x = 53.70644f;
			PlayerAnimator.Instance.camTP.camTrans.eulerAngles = new Vector3(PlayerAnimator.Instance.camTP.camTrans.eulerAngles.x, 125.356f, PlayerAnimator.Instance.camTP.camTrans.eulerAngles.z);
			_cutscenePlayer.gameObject.SetActive(false);
            _gamePlayer.SetActive(true);
            SetFakeCanvasState(false);
            // Reports the final tutorial phase, then base.Complete raises OnComplete.
            HelperController.Instance.EventListener.ReportEvent(HelperEventType.TutorialPhase4);
            DevToDev.Analytics.Tutorial(DevToDev.TutorialState.Finish);
            base.Complete();
        }

        void CheckHelper()
        {
             HelperController.Instance.CleanTutorial();
        }
    }
}
