/*
 * Reports whether a scene with the given name is loaded, whether or not it is the active scene.
 */
using UnityEngine.SceneManagement;

namespace Core
{
    public class ScenesHelper : SingletonMonoBehaviour<ScenesHelper>
    {
        public bool IsSceneActive(string sceneName)
        {
            return SceneManager.GetSceneByName(sceneName).isLoaded;
        }
    }
}
