/*
 * Decides when the third tutorial helper message may show, based on the game or cutscene scene
 * being active, this message not yet complete, and the TutorialPhase3 event having been received.
 */
using Core;

namespace HelperSystem.Conditions
{
    public class ConditionTutorialPhase3 : AbstractHelperCondition
    {
        private const string GAME_SCENE_NAME = "GameScene";
        private const string CUTSCENE_TEMP = "NewGameCutscene";

        public ConditionTutorialPhase3()
        {
            _messageType = HelperMessageType.TutorialPhase3;
        }

        public override bool IsAvailable()
        {
            // Unlike phase 2, this check does not ask whether an earlier phase is complete, so the
            // event alone controls when it becomes available.
            return ( ScenesHelper.Instance.IsSceneActive( GAME_SCENE_NAME ) ||
                     ScenesHelper.Instance.IsSceneActive( CUTSCENE_TEMP ) ) &&
                   !HelperController.Instance.IsComplete( GetHelperMessageID() ) &&
                   HelperController.Instance.EventListener.IsRecieved( HelperEventType.TutorialPhase3 );
        }
    }
}
