/*
 * Decides whether the underwater helper message may show: the named scene must be active, the
 * tutorial finished, this message not yet completed, and the player under water.
 */
using Core;

namespace HelperSystem.Conditions
{
    public class ConditionPlayerUnderwater : AbstractHelperCondition
    {
        private string _sceneName;

        public ConditionPlayerUnderwater( string sceneName )
        {
            _sceneName = sceneName;
            _messageType = HelperMessageType.PlayerUnderwater;
        }

        public override bool IsAvailable()
        {
            // All four checks must hold, so once the message is marked complete it is never
            // offered again, even when the player dives again.
            return ScenesHelper.Instance.IsSceneActive( _sceneName ) && 
                   HelperController.Instance.IsTutorialCompleted &&
                   !HelperController.Instance.IsComplete( GetHelperMessageID() ) &&
                   GameWater.IsUnderWater;
        }
    }
}
