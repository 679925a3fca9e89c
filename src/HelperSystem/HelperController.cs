/*
 * Runs the in-game helper hints. On awake it loads its message configuration from a resource,
 * restores the completed messages from PlayerPrefs and registers a condition and an action for
 * each message. A real-time coroutine then polls the conditions. While no message is active and
 * the UI is idle, the first available condition in registration order starts its action. The
 * action reports back through OnActionCompleteHandler, which marks the message and its linked ones
 * completed, saves them and frees the active slot for the next check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameUI.Helper;
using HelperSystem.Actions;
using HelperSystem.Actions.Fishing;
using HelperSystem.Analytic;
using HelperSystem.Conditions;
using HelperSystem.Containers;
using HelperSystem.Data;
using UnityEngine;

namespace HelperSystem
{
    /// <summary>
    /// Checks the condition of each helper message, runs its action when the condition is met, records the completed
    /// messages (with their linked ones) and keeps them between sessions.
    /// </summary>
    public class HelperController : SingletonMonoBehaviour<HelperController>
    {
        /// <summary>
        /// Scene name given to every condition built here with a scene argument.
        /// </summary>
        private const string GAME_SCENE_NAME = "GameScene";
        /// <summary>
        /// PlayerPrefs key under which the completed messages are kept as comma-separated enum
        /// names.
        /// </summary>
        private const string COMPLETED_KEY = "HelperCompletedMessages";
        /// <summary>
        /// Polling period in real seconds; WaitForSecondsRealtime keeps the checks going while
        /// Time.timeScale is 0.
        /// </summary>
        private const float CHECK_INTERVAL = 0.5f;
        private const string CONFIGURATION_PATH = "Helper/HelperConfiguration";

        /// <summary>
        /// The phases that CleanTutorial removes from the completed set; completing the last one
        /// sets IsTutorialCompleted.
        /// </summary>
        private static readonly HelperMessageType[] TutorialMessages =
        {
            HelperMessageType.TutorialPhase1,
            HelperMessageType.TutorialPhase2,
            HelperMessageType.TutorialPhase3,
            HelperMessageType.TutorialPhase4,
        };

        // hints about the world around the player: shown only while no interface panel is open
        private static readonly HelperMessageType[] NoInterfaceMessages =
        {
            HelperMessageType.StatsLowHealth,
            HelperMessageType.StatsLowFood,
            HelperMessageType.StatsLowWater,
            HelperMessageType.StatsLowWarm,
            HelperMessageType.DetectWater,
            HelperMessageType.DetectResource,
            HelperMessageType.DetectAnimal,
            HelperMessageType.PlayerLevelUp,
        };

        /// <summary>
        /// Raised with the message type just before its action executes.
        /// </summary>
        public event Action<HelperMessageType> OnCompleteCondition;
        /// <summary>
        /// Raised after the completed message is saved and, if it was the active one, released.
        /// </summary>
        public event Action<HelperMessageType> OnCompleteAction;

        /// <summary>
        /// When false, CheckConditions still runs until TutorialPhase4 is complete, so the tutorial
        /// is shown anyway.
        /// </summary>
        [SerializeField]
        private bool _isHelperEnabled = true;

        [SerializeField]
        private HelperUIController _uiController;

        [SerializeField]
        private List<HelperMessageData> _configuration = new List<HelperMessageData>();

        /// <summary>
        /// List order is the check order: an earlier condition wins when several are available in
        /// the same tick.
        /// </summary>
        private readonly List<AbstractHelperCondition> _conditions = new List<AbstractHelperCondition>();
        /// <summary>
        /// Keyed by the action's own message ID; a second Register with the same ID replaces the
        /// action, but both conditions stay listed.
        /// </summary>
        private readonly Dictionary<HelperMessageType, AbstractHelperAction> _actions = new Dictionary<HelperMessageType, AbstractHelperAction>();
        private readonly HashSet<HelperMessageType> _completedMessages = new HashSet<HelperMessageType>();
        /// <summary>
        /// NONE means no message is showing; any other value blocks new checks until that message
        /// completes.
        /// </summary>
        private HelperMessageType _activeMessage = HelperMessageType.NONE;

        public HelperEventListener EventListener { get; private set; }

        public HelperAnalyticListener AnalyticListener { get; private set; }

        public bool IsHelperEnabled
        {
            get { return _isHelperEnabled; }
        }

        public bool IsTutorialCompleted
        {
            get { return IsComplete(HelperMessageType.TutorialPhase4); }
        }

        public HelperUIController UIController
        {
            get
            {
                // Unity's null check also catches a destroyed reference, so after a scene change
                // the new UI controller is looked up.
                if (_uiController == null)
                    _uiController = FindObjectOfType<HelperUIController>();
                return _uiController;
            }
        }

        protected override void OnAwake()
        {
            // the controller makes itself on first use, so its serialized configuration ships as a text asset
            JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>(CONFIGURATION_PATH).text, this);
            // The listeners are made before any condition is registered or checked.
            EventListener = new HelperEventListener();
            AnalyticListener = new HelperAnalyticListener();
            // The saved set is restored before the coroutine starts, so the first check already
            // sees it.
            LoadCompleted();
            RegisterMessages();
            StartCoroutine(CheckConditionsCoroutine());
        }

        public bool IsComplete(HelperMessageType messageType)
        {
            return _completedMessages.Contains(messageType);
        }

        public HelperMessageData GetConfiguration(HelperMessageType messageType)
        {
            // Returns the first entry whose ID matches, or the default value when none does.
            return _configuration.Find(data => data.GetHelperMessageID() == messageType);
        }

        /// <summary>
        /// Forgets the tutorial phases and the reported events, so that a new game runs the tutorial again.
        /// </summary>
        public void CleanTutorial()
        {
            // Only the tutorial phases are removed; other completed hints stay completed.
            foreach (var messageType in TutorialMessages)
            {
                _completedMessages.Remove(messageType);
            }
            // A fresh listener drops every reported event, not only the tutorial ones.
            EventListener = new HelperEventListener();
            // Clearing the active message lets the next check start a message at once.
            _activeMessage = HelperMessageType.NONE;
            SaveCompleted();
        }

        private void RegisterMessages()
        {
            // Explicit registrations come first, so they are checked before the generated ones
            // below.
            Register(new ConditionTutorialPhase1(), new ActionTutorialPhase1(OnActionCompleteHandler));
            Register(new ConditionTutorialPhase2(), new ActionTutorialPhase2(OnActionCompleteHandler));
            Register(new ConditionTutorialPhase3(), new ActionTutorialPhase3(OnActionCompleteHandler));
            Register(new ConditionBasic(HelperMessageType.TutorialPhase4, GAME_SCENE_NAME, HelperEventType.TutorialPhase4, false),
                new ActionBasic(OnActionCompleteHandler, HelperMessageType.TutorialPhase4));
            Register(new ConditionBasic(HelperMessageType.FishingTap, GAME_SCENE_NAME, HelperEventType.FishingTap),
                new ActionFishingTap(OnActionCompleteHandler));
            Register(new ConditionBasic(HelperMessageType.FishingSwipe, GAME_SCENE_NAME, HelperEventType.FishingSwipe),
                new ActionFishingSwipe(OnActionCompleteHandler));
            Register(new ConditionPlayerHasItemToEquip(GAME_SCENE_NAME),
                new ActionPlayerHasItemToEquip(OnActionCompleteHandler, HelperMessageType.HasItemToEquip));
            Register(new ConditionPlayerUnderwater(GAME_SCENE_NAME),
                new ActionBasic(OnActionCompleteHandler, HelperMessageType.PlayerUnderwater));

            // every other message shows its text when the event of the same name comes
            foreach (HelperMessageType messageType in Enum.GetValues(typeof(HelperMessageType)))
            {
                HelperEventType eventType;
                // Skips the messages already given an action above and those with no matching
                // event type.
                if (_actions.ContainsKey(messageType) || !TryGetEventType(messageType, out eventType))
                    continue;

                // For example, StatsLowFood is in NoInterfaceMessages and so gets a
                // ConditionNoInterface; every other generated message gets a ConditionBasic.
                var condition = Array.IndexOf(NoInterfaceMessages, messageType) >= 0
                    ? new ConditionNoInterface(messageType, GAME_SCENE_NAME, eventType)
                    : new ConditionBasic(messageType, GAME_SCENE_NAME, eventType);
                Register(condition, new ActionBasic(OnActionCompleteHandler, messageType));
            }
        }

        private void Register(AbstractHelperCondition condition, AbstractHelperAction action)
        {
            _conditions.Add(condition);
            // The key comes from the action, not from the condition.
            _actions[action.GetHelperMessageID()] = action;
        }

        // The two enums differ in order and in a few names: convert by name.
        private static bool TryGetEventType(HelperMessageType messageType, out HelperEventType eventType)
        {
            // Three messages have event names that differ from theirs; for example, EquipBow maps
            // to EqupBow.
            switch (messageType)
            {
                case HelperMessageType.RunButton:
                    eventType = HelperEventType.Run;
                    return true;
                case HelperMessageType.CrouchButton:
                    eventType = HelperEventType.Crouch;
                    return true;
                case HelperMessageType.EquipBow:
                    eventType = HelperEventType.EqupBow;
                    return true;
            }
            // Every other message maps to the event of the same name. When there is none, TryParse
            // returns false and the message gets no registration.
            return Enum.TryParse(messageType.ToString(), out eventType);
        }

        private IEnumerator CheckConditionsCoroutine()
        {
            while (true)
            {
                yield return new WaitForSecondsRealtime(CHECK_INTERVAL);
                CheckConditions();
            }
        }

        private void CheckConditions()
        {
            // Nothing starts while a message is active, the UI controller is missing or the UI is
            // already showing.
            if (_activeMessage != HelperMessageType.NONE || UIController == null || UIController.IsShowing)
                return;
            if (!_isHelperEnabled && IsTutorialCompleted)
                return;

            // The loop returns after the first available condition, so at most one message starts
            // per tick.
            for (int i = 0; i < _conditions.Count; i++)
            {
                if (!_conditions[i].IsAvailable())
                    continue;

                _activeMessage = _conditions[i].GetHelperMessageID();
                Debug.Log("HELPER::show " + _activeMessage);
                if (OnCompleteCondition != null)
                    OnCompleteCondition(_activeMessage);
                // Looks up the action under the condition's message ID, so a matching action must
                // have been registered.
                _actions[_activeMessage].Execute();
                return;
            }
        }

        private void OnActionCompleteHandler(HelperMessageType messageType)
        {
            // The completion is stored even when the message is not the active one.
            _completedMessages.Add(messageType);
            var linkedMessages = HelperLinkedMessages.GetLinkedMessages(messageType);
            if (linkedMessages != null)
            {
                _completedMessages.UnionWith(linkedMessages);
            }
            // Saved on each completion, so progress survives quitting.
            SaveCompleted();

            // Only the active message is released; completing another message leaves the current
            // one showing.
            if (_activeMessage == messageType)
                _activeMessage = HelperMessageType.NONE;

            if (OnCompleteAction != null)
                OnCompleteAction(messageType);
        }

        private void LoadCompleted()
        {
            // Names that don't parse as a HelperMessageType are skipped.
            foreach (var name in PlayerPrefs.GetString(COMPLETED_KEY).Split(','))
            {
                HelperMessageType messageType;
                if (Enum.TryParse(name, out messageType))
                    _completedMessages.Add(messageType);
            }
        }

        private void SaveCompleted()
        {
            // Join writes each enum by name, as in TutorialPhase1,TutorialPhase2, which is the
            // form LoadCompleted splits and parses.
            PlayerPrefs.SetString(COMPLETED_KEY, string.Join(",", _completedMessages));
            PlayerPrefs.Save();
        }
    }
}
