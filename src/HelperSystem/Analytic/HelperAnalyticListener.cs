/*
 * Sends tutorial and helper analytics from controller events. A completed condition tracks an
 * entry event, and a completed action records its message type. When the helper view closes, a
 * completion event is tracked for that recorded type. Tutorial phase types go under category tutor
 * and all others under helper.
 */
namespace HelperSystem.Analytic {

	using System;
	using System.Collections.Generic;
	using Analytics;
	using GameUI.Helper;
	using UnityEngine;

	public class HelperAnalyticListener : AbstractListener {

		private const string CATEGORY_TUTORIAL = "tutor";
		private const string CATEGOTY_HELPER = "helper";
		private const string ACTION_PREFIX_ENTER = "entry";
		private const string ACTION_PREFIX_COMPLETE = "onClick";
		private const string COMPLETE_BUTTON_DEFAULT = "btn_Complete";
		private const string COMPLETE_BUTTON_TUTORIAL_PHASE1 = "";
		private const string COMPLETE_BUTTON_TUTORIAL_PHASE2 = "";
		private const string COMPLETE_BUTTON_TUTORIAL_PHASE3 = "UseButton";
		private const string COMPLETE_BUTTON_TUTORIAL_PHASE4 = "EquipButton";

		private DateTime _startTrackTime;
		private List<int> _tutorialPhases = new List<int>() {
			(int)HelperMessageType.TutorialPhase1,
			(int)HelperMessageType.TutorialPhase2,
			(int)HelperMessageType.TutorialPhase3,
			(int)HelperMessageType.TutorialPhase4,
		};

		private List<int> _ignoredCompletePhases = new List<int>() {
			(int)HelperMessageType.TutorialPhase1,
			(int)HelperMessageType.TutorialPhase2,
		};

		/// <summary>
		/// Until an action completes, this holds the enum's default value.
		/// </summary>
		private HelperMessageType _lastMessage;

		/// <summary>
		/// HelperController.Instance must exist when this is constructed, because its events are
		/// subscribed here.
		/// </summary>
		public HelperAnalyticListener() {
			HelperController.Instance.OnCompleteAction += this.OnOnCompleteActionHandler;
			HelperUIController.OnViewStateChanged += this.OnHelperViewStateChangedHandler;
			HelperController.Instance.OnCompleteCondition += this.OnOnCompleteConditionHandler;
		}

		/// <summary>
		/// Only a hiding view (state false) is tracked, always for the last completed action, and
		/// phases 1 and 2 are skipped. For a non-tutorial message type T, the action is "onClick
		/// btn_Complete T" under helper.
		/// </summary>
		private void OnHelperViewStateChangedHandler(bool state, GameObject view) {
			if(!state) {
				var category = this.GetCategoryName(this._lastMessage);
				var action = string.Format("{0} {1}", this.GetCompleteActionPrefix(this._lastMessage), this._lastMessage.ToString());
				if(this._ignoredCompletePhases.Contains((int)this._lastMessage)) {
					return;
				}
				this.TrackEvent(category, action, string.Empty, 1);
			}
		}

		/// <summary>
		/// Also stamps _startTrackTime; for example, the action reads "entry TutorialPhase3".
		/// </summary>
		private void OnOnCompleteConditionHandler(HelperMessageType messageType) {
			this._startTrackTime = DateTime.Now;
			var category = this.GetCategoryName(messageType);
			var action = string.Format("{0} {1}", ACTION_PREFIX_ENTER, messageType.ToString());
			this.TrackEvent(category, action, string.Empty, 1);
		}

		private void OnOnCompleteActionHandler(HelperMessageType messageType) {
			this._lastMessage = messageType;
		}

		private string GetCategoryName(HelperMessageType messageType) {
			if(this._tutorialPhases.Contains((int)messageType)) return CATEGORY_TUTORIAL;
			return CATEGOTY_HELPER;
		}

		private string GetCompleteButtonName(HelperMessageType messageType) {
			switch(messageType) {
			case HelperMessageType.TutorialPhase1:
				return COMPLETE_BUTTON_TUTORIAL_PHASE1;
			case HelperMessageType.TutorialPhase2:
				return COMPLETE_BUTTON_TUTORIAL_PHASE2;
			case HelperMessageType.TutorialPhase3:
				return COMPLETE_BUTTON_TUTORIAL_PHASE3;
			case HelperMessageType.TutorialPhase4:
				return COMPLETE_BUTTON_TUTORIAL_PHASE4;
			default:
				return COMPLETE_BUTTON_DEFAULT;
			}
		}

		/// <summary>
		/// Non-tutorial types get the onClick prefix, while tutorial types get only a space and the
		/// button name. TutorialPhase3 therefore yields " UseButton", giving the full action "
		/// UseButton TutorialPhase3".
		/// </summary>
		private string GetCompleteActionPrefix(HelperMessageType messageType) {
			string result = string.Empty;
			if(!_tutorialPhases.Contains((int)messageType)) {
				result += ACTION_PREFIX_COMPLETE;
			}
			result += " " + this.GetCompleteButtonName(messageType);
			return result;
		}
	}
}
