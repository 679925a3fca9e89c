/*
 * Decides when the second tutorial helper message may show, in the same way as phase 1, but only
 * after the phase 1 message has been completed.
 */
using Core;

namespace HelperSystem.Conditions
{
    public class ConditionTutorialPhase2 : AbstractHelperCondition
    {
        private const string GAME_SCENE_NAME = "GameScene";
        private const string CUTSCENE_TEMP = "NewGameCutscene";

        public ConditionTutorialPhase2()
        {
            _messageType = HelperMessageType.TutorialPhase2;
        }

        public override bool IsAvailable()
        {
            // Ordering rule: phase 2 waits for TutorialPhase1 to be complete, so receiving the
            // TutorialPhase2 event early does not show it before phase 1.
            return ( ScenesHelper.Instance.IsSceneActive( GAME_SCENE_NAME ) ||
                     ScenesHelper.Instance.IsSceneActive( CUTSCENE_TEMP ) ) &&
                   (HelperController.Instance.IsComplete( HelperMessageType.TutorialPhase1 ) && 
                   !HelperController.Instance.IsComplete( GetHelperMessageID() )) && 
                   HelperController.Instance.EventListener.IsRecieved(HelperEventType.TutorialPhase2);
        }
    }
}
