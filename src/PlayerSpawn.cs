/*
 * Spawns the local player prefab at this object's pose, moves it into the scene named GameScene,
 * and when multiplayer is enabled gives the opponent prefab to the network controller, connects,
 * and authorizes only if a TCP server exists after Connect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerSpawn : MonoBehaviour
{
    [SerializeField]
    private GameObject menPrefab;
    [SerializeField]
    private GameObject opponentPrefab;
    private bool isMen;
    /// <summary>
    /// ContextMenu lets Start be run again from the inspector, which spawns another player each
    /// time.
    /// </summary>
    [ContextMenu("SpawnPlayer")]
    void Start()
    {
        GameObject men = Instantiate(menPrefab, transform.position, transform.rotation);
        SceneManager.MoveGameObjectToScene(men, SceneManager.GetSceneByName("GameScene"));
        if (MySingleton.isMultiplayerEnabled)
        {
            NetworkController network = NetworkController.Instance;
            network.SetOpponentPrefab(opponentPrefab);
            network.Connect();
            if (network.TcpServer != null)
            {
                network.Authorization();
            }
        } 
    }
}
