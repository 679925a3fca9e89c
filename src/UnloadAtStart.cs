using UnityEngine;
using UnityEngine.SceneManagement;

public class UnloadAtStart : MonoBehaviour
{
    // Use this for initialization
    void Start () {
	    SceneManager.UnloadScene("loadingScene");
	}
}
