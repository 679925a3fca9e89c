/*
 * Streams world segments in and out as additive scenes around the player, measuring distance on
 * the horizontal plane only. The segment list comes from _globalMap.xml, read from persistent data
 * or, if that gives nothing, from streaming assets. A level-start or save-load event runs
 * WaitButton, which freezes the character controller, requests every segment in range and assigns
 * player at the end, so PlayerUpdate does nothing before then. After that, player updates may call
 * ChangeWorld to queue segments that came into range and mark distant ones for unloading.
 * ToLoadScenes is the shared queue of pending segments, drained by SceneLoaded and AddScene.
 */
using AssetBundles;
using GALMEZA.Patterns;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
public class LocationManager_v2 : MonoBehaviour  {
    public  static LocationManager_v2 instance;
    [Header("Игрок:")]
    public Transform player;
    [Header("Корректор пивота:")]
    public Vector3 offSet;
    [Header("Сцены:")]
    public List<WorldSegment> segments = new List<WorldSegment>();
    // Размер сегмента
    [Header("Размер сегмента:")]
    public float    segmentScale        = 100f;
    [Header("Шаг проверки (сколько сегментов):")]
    public float    changeStep          = 1f;
    [Header("Обзор (сколько сегментов):")]
    public float visibilityRadius = 250f;
    private List<string> scenesToRemove = new List<string>();

    /// <summary>
    /// Fog objects per segment; when an out-of-range segment has an entry here, its objects are
    /// destroyed and the entry removed instead of its scene being queued for unloading.
    /// </summary>
    Dictionary<WorldSegment, GameObject[]> fogs = new Dictionary<WorldSegment, GameObject[]>();

    List<Scene> LoadedScenes = new List<Scene>();
    private Vector3 oldPos;


    public  int         newCubes = 0;
    /// <summary>
    /// Segments requested but not yet loaded; while this is non-empty, PlayerUpdate never calls
    /// ChangeWorld.
    /// </summary>
    public    List<WorldSegment> ToLoadScenes = new List<WorldSegment>();
    protected bool isKinematic;
    public List<string> notLoadBundles = new List<string>();

    private void OnEnable()
    {
        instance = this;
        var name = MySingleton.Instance.name;
        GetMap();
        // A new game waits for the player to start, a loaded game for the save to finish loading;
        // both paths end in OnLevelLoaded.
        if (MySingleton.isNewGame)
            PlayerStats.playerStart  += OnLevelLoaded;
        else
            SaveController.onLoad      += OnLevelLoaded;
        
        PlayerStats.playerUpdate += PlayerUpdate;
        SceneManager.sceneLoaded += SceneLoaded;
    }

    void OnDisable()
    {
        PlayerStats.playerStart -= OnLevelLoaded;
        PlayerStats.playerUpdate -= PlayerUpdate;
        SceneManager.sceneLoaded -= SceneLoaded;
        SaveController.onLoad -= OnLevelLoaded;
    }

    public void SceneLoaded(Scene scene, LoadSceneMode mode) {
        // Captured before removal: the player is released only when this scene empties a queue
        // that was non-empty, so a scene arriving while nothing is pending does not release it.
        bool firstTime = ToLoadScenes.Count == 0;
        Debug.Log(scene.name);
        LoadObjectsToNetworkController(scene);
        var loaded = ToLoadScenes.Where(obj => obj.sceneName == scene.name).ToList();
        foreach (var segment in loaded) ToLoadScenes.Remove(segment);

        if (IsKinematicPlayer && !firstTime && ToLoadScenes.Count == 0) {
            IsKinematicPlayer = false;
        }
    }

    private void LoadObjectsToNetworkController(Scene scene)
    {
        // FindObjectsOfType searches every loaded scene, so all active environment item sources,
        // not only this scene's, are handed to the network controller.
        if (scene.name.Contains("island"))
        {
            EnvironmentItemSource[] itemSource = FindObjectsOfType(typeof(EnvironmentItemSource)) as EnvironmentItemSource[];
            List<GameObject> envItems = new List<GameObject>();
            foreach (var item in itemSource)
            {
                envItems.Add(item.gameObject);
            }
            SingletonMonoBehaviour<NetworkController>.Instance.LoadObjectsFromScene(envItems);
            ThirdPersonCharacter tpc = FindObjectOfType(typeof(ThirdPersonCharacter)) as ThirdPersonCharacter;
            if (tpc != null)
            {
                SingletonMonoBehaviour<NetworkController>.Instance.SetMovingObjectPrefab(tpc.gameObject);
            }
        }
    }

	public void GetMap() {
        segments.Clear();
		segments 				= Base.XmlSerial.ReadXml<List<WorldSegment>>(Application.persistentDataPath + "/_globalMap.xml") ?? new List<WorldSegment>();
		if (segments == null || segments.Count == 0) {
            Debug.Log("Checking streamingAssetsPath _globalMap.xml");
            // This read is asynchronous, so segments can still be empty when GetMap returns;
            // WaitButton polls until it is filled.
            StartCoroutine(GALMEZA.Patterns.Base.GetFileInStreamingAssets(Application.streamingAssetsPath + "/_globalMap.xml", (string data) => {
                Debug.Log("Checking streamingAssetsPath True");
                segments = Base.XmlSerial.GetObjectFromXML<List<WorldSegment>>(data) ?? new List<WorldSegment>();
            }));
        }
	}

    void PlayerUpdate() {
        if (player == null)
            return;

        // Distance is measured on the XZ plane from the point of the last recheck: with the
        // defaults, after moving 101 units from oldPos, with newCubes at zero and nothing pending,
        // ChangeWorld runs.
        if (Vector3.Distance(GetProectedPosition(player.position), oldPos) > changeStep * segmentScale && newCubes == 0&& ToLoadScenes.Count == 0) {
            ChangeWorld();
        }
        UnloadScenes();
    }

    void UnloadScenes() {
        // Iterates backwards so removing entries does not shift unvisited ones; each name is
        // dropped whether or not its scene was loaded, so unloading happens one update after
        // ChangeWorld.
        for (int i = scenesToRemove.Count - 1; i >= 0; i--) {
            if (SceneManager.GetSceneByName(scenesToRemove[i]).isLoaded) {
                SceneManager.UnloadScene(scenesToRemove[i]);
            }
            scenesToRemove.Remove(scenesToRemove[i]);
        }
    }

    void OnLevelLoaded()
    {
        IsKinematicPlayer = true;
        StartCoroutine(WaitButton());
    }
    IEnumerator WaitButton() {
        yield return new WaitUntil(() => ContentManager.Instance);
        while (segments.Count == 0)
            yield return null;

        var playerTransform = PlayerStats.instance.transform;
		oldPos = GetProectedPosition(playerTransform.position);
        var scenesToLoad = FindScenesToLoad(oldPos);
        if (scenesToLoad.Length > 0)
        {
            yield return AddScene(scenesToLoad, true);
        }
        else
        {
            IsKinematicPlayer = false; 
        }
        // Assigned last so PlayerUpdate ignores updates until the initial segments have been
        // requested.
        player = playerTransform;
    }

    bool IsKinematicPlayer {
        get {
            return isKinematic;
        }
        set {
            isKinematic = value;
            PlayerAnimator.Instance.charMain.charContr.enabled = !value;
            if (!value) {
                SceneManager.UnloadScene("loadingScene");
            }
               

        }
    }

    /// <summary>
    /// Appends every in-range segment to ToLoadScenes and returns the whole queue, including
    /// anything already pending.
    /// </summary>
    WorldSegment[] FindScenesToLoad(Vector3 oldPos) {
        foreach (WorldSegment segment in segments) {
            // Segment centre: root scaled to world units plus half the segment's x extent on X and
            // Z. Example: root (2,0,3), x = 1, scale 100 gives (250,0,350), in range within 250 +
            // 100 = 350 units.
            var segmentPos  = segment.root * segmentScale + (Vector3.one - Vector3.up) * segment.x * segmentScale / 2f;
            Debug.Log(segmentPos);
            if (Vector3.Distance(oldPos, segmentPos) > visibilityRadius + segment.x * segmentScale) {
                continue;
            }
            var newSegment = segment;
            newSegment.bundleName = newSegment.bundleName.ToLower();
            ToLoadScenes.Add(newSegment);
        }

        Debug.Log(ToLoadScenes.Count + "FOUND ISLADS TO LOAD");
        return ToLoadScenes.ToArray();
    }

    void ChangeWorld() {
        scenesToRemove.Clear();
        oldPos = GetProectedPosition(player.position);
        // Rechecks use a 200-unit radius, narrower than the initial 250: the example segment above
        // now counts as in range only below 300 units.
        visibilityRadius = 200;
        foreach (WorldSegment item in segments) {
            var segmentPos  = item.root * segmentScale + (Vector3.one - Vector3.up) * item.x * segmentScale / 2f;
            Debug.Log(segmentPos);
            if (Vector3.Distance(oldPos, segmentPos) < visibilityRadius + item.x * segmentScale) {
                if (SceneManager.GetSceneByName(item.sceneName).isLoaded) {
                    continue;
                }
                ToLoadScenes.Add(item);
            }
            else {
                
                var findScene = fogs.Keys.FirstOrDefault(x => x.sceneName == item.sceneName);
                if (findScene != null) {
                    
                    foreach (var gameObj in fogs[findScene]) {
                        Destroy(gameObj);
                    }
                    fogs.Remove(findScene);
                }
                else {
                    scenesToRemove.Add(item.sceneName);

                }
            }
        }
        // Loads everything pending, not only what this pass added; isFirst false means the prompt
        // appears even without a connection.
        StartCoroutine(AddScene(ToLoadScenes.ToArray(), false));
    }

    Vector3 GetProectedPosition(Vector3 vector) {
        var newVector = vector;
        newVector.y = 0;
        return newVector;
    }

    IEnumerator AddScene(WorldSegment[] scenesToLoad, bool isFirst = false) {
        
        foreach (var newScene in scenesToLoad) 
        {
            // Asks the user only about a segment whose bundle is not loaded, loading, cached or
            // already declined.
            if (!newScene.isBundle &&
                !AssetBundleManager.IsBundleLoaded(newScene.sceneName) &&
                !AssetBundleManager.IsBundleLoading(newScene.sceneName) &&
                !notLoadBundles.Contains(newScene.sceneName) &&
                !AssetBundleManager.IsBundleCached(newScene.bundleName))
            {
                // On the first load without a connection no prompt appears, and the segment then
                // reaches the drop branch below, being neither cached nor downloadable.
                if (Base.CheckInternetConnection() || !isFirst)
                {
                    yield return ShowMessage(newScene.sceneName);
                }
            }

            // A declined segment leaves the queue; if it was the last one, the player is released
            // without it being loaded.
            if (notLoadBundles.Contains(newScene.sceneName))
            {
                if (ToLoadScenes.Contains(newScene))
                {
                    ToLoadScenes.Remove(newScene);
                }

                if (ToLoadScenes.Count == 0)
                {
                    IsKinematicPlayer = false;
                }
                continue;
            }

            yield return new WaitUntil(() => ContentManager.Instance);
            if (SceneManager.GetSceneByName(newScene.sceneName).isLoaded)
            {
                ToLoadScenes.Remove(newScene);
            }
            else
            {
                if (newScene.isBundle)
                {
                    SceneManager.LoadSceneAsync(newScene.sceneName, LoadSceneMode.Additive);
                }
                else if (AssetBundleManager.IsBundleCached(newScene.bundleName) || Base.CheckInternetConnection()) {
                    Debug.Log(" ContentManager LoadSceneAnync");
                    yield return ContentManager.Instance.LoadSceneAnync(newScene.bundleName, newScene.sceneName, LoadSceneMode.Additive, () => { IsKinematicPlayer = false;
                     });
                }
                else
                {
                    // With no cache and no connection the segment leaves the queue so it cannot
                    // keep ChangeWorld blocked.
                    Debug.LogError("Remove(scene) " + newScene.bundleName);
                    ToLoadScenes.Remove(newScene);
                }
            }
        }
    }

    /// <summary>
    /// Set by either dialog button; ShowMessage waits on it, then clears it so the next prompt
    /// waits again.
    /// </summary>
    bool reciveMarker;
    void ReciveMessage(bool load) {
        Debug.LogWarning("ReciveMessage " + load);
        reciveMarker = true;
    }

    IEnumerator ShowMessage(string bundleName) {
        Debug.LogWarning("ShowMessage");
        ContentManager.Instance.indicatior.SetCanvas(true);
        ContentManager.Instance.indicatior.SetTitle(bundleName);
        yield return new WaitWhile(() => !ErrorDialog.Instance);
        // OK only closes the dialog so AddScene goes on loading; cancel also hides the loading
        // indicator and records the scene name, so this island is skipped from then on.
        ErrorDialog.Instance.SetError("Congratulations! You have found new island. Do you want to load it?", () => 
        {
            GoogleAnalyticsService.SendEvent("Interface", "Load Island okButton", "LoadingIslands", 1);
            ReciveMessage(true);
            ErrorDialog.Instance.SetActive(false);
        }, () => 
        {
            GoogleAnalyticsService.SendEvent("Interface", "Load Island canselButton", "LoadingIslands", 1);
            ReciveMessage(false);
            ContentManager.Instance.indicatior.SetCanvas(false);
            notLoadBundles.Add(bundleName);
            ErrorDialog.Instance.SetActive(false);
        });
        yield return new WaitWhile(()=> !reciveMarker);
        reciveMarker = false;
    }
}
