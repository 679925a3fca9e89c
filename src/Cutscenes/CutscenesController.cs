/*
 * While enabled, listens for the player start event and, for a new game, loads the NewGameCutscene
 * scene additively on top of the current scene.
 */
using GALMEZA.Patterns;
using UnityEngine.SceneManagement;

namespace Cutscenes
{
    public class CutscenesController : Singleton<CutscenesController>
    {
        private AbstractCutscene _currentCutscene;

        private void OnEnable()
        {
            // Paired with the unsubscribe in OnDisable, so a disabled controller gets no start
            // events.
            PlayerStats.playerStart += OnPlayerStartHandler;
        }

        private void OnDisable()
        {
            PlayerStats.playerStart -= OnPlayerStartHandler;
        }

        private void OnPlayerStartHandler()
        {
            if (MySingleton.isNewGame)
            {
                SceneManager.LoadScene("NewGameCutscene", LoadSceneMode.Additive);
            }
        }
    }
}
