/*
 * Streams a grid of additively loaded scenes around the player. GetMap expands the segments in
 * globalMap.xml into SceneStruct cells with world coordinates and "x_z" names. On level load the
 * player's rigidbody is frozen, WaitButton queues nearby cells and loads them, and SceneLoaded
 * drains ToLoadScenes and unfreezes the body once it empties. After that, PlayerUpdate rebuilds
 * the set whenever the player has moved far enough and nothing is pending: ChangeWorld queues
 * cells that came into range and marks far ones for UnloadScenes. Bundles not yet loaded prompt a
 * dialog, and declined bundles get a fog object instead of their scene.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using static GALMEZA.Patterns.Base;
using UnityEngine;
using UnityEngine.SceneManagement;

using AssetBundles;

public class LocationManager : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable; ShowMessage records declined bundles through it.
    /// </summary>
    public static LocationManager instance;

    [Header("Сцены:")]
    public List<SceneStruct> scenesStruct = new List<SceneStruct>();

    [Header("Размер сегмента:")]
    public float segmentScale = 1.0f;

    [Header("Шаг проверки (сколько сегментов):")]
    public float changeStep = 1.0f;

    [Header("Обзор (сколько сегментов):")]
    public float visibility = 1.5f;

    [Header("Игрок:")]
    public Transform player;

    [Header("Корректор пивота:")]
    public Vector3 offSet;

    /// <summary>
    /// Projected player position at the last rebuild, used as the reference for the movement check.
    /// </summary>
    private Vector3 oldPos;
    public int newCubes = 0;

    /// <summary>
    /// True from OnLevelLoaded until SceneLoaded empties the queue; means the rigidbody was frozen
    /// here.
    /// </summary>
    protected bool setKinematic;
    public static bool button;

    /// <summary>
    /// Bundles the player declined. Names match AddScene's lowercased lookups because GetMap stores
    /// bundleName in lower case.
    /// </summary>
    public List<string> notLoadBundles;

    /// <summary>
    /// Filled by ChangeWorld and emptied by UnloadScenes on each PlayerUpdate.
    /// </summary>
    private List<string> scenesToRemove = new List<string>();

    /// <summary>
    /// One fog instance per cell whose bundle was declined; ChangeWorld destroys it when the cell
    /// leaves range.
    /// </summary>
    private Dictionary<SceneStruct, GameObject> fogs = new Dictionary<SceneStruct, GameObject>();

    /// <summary>
    /// Checked by WaitButton before queuing the scene named after a cell's bundle.
    /// </summary>
    List<Scene> NavMeshScenes = new List<Scene>();

    /// <summary>
    /// Set by ReciveMessage from the dialog callbacks; ShowMessage polls it and then clears it.
    /// </summary>
    private bool reciveMarker;
    private bool loadMessage;

    /// <summary>
    /// Scenes requested but not yet reported by sceneLoaded; PlayerUpdate does not rebuild while
    /// any remain.
    /// </summary>
    public List<SceneStruct> ToLoadScenes = new List<SceneStruct>();

    void OnEnable()
    {
        instance = this;
        string a = MySingleton.Instance.name;
        GetMap();
        // Removing a new Action in OnDisable works because delegates with the same target and
        // method compare equal.
        SaveController.levelLoaded += new Action(OnLevelLoaded);
        PlayerStats.playerUpdate += new Action(PlayerUpdate);
        SceneManager.sceneLoaded += SceneLoaded;
    }
    void OnDisable()
    {
        SaveController.levelLoaded -= new Action(OnLevelLoaded);
        PlayerStats.playerUpdate -= new Action(PlayerUpdate);
        SceneManager.sceneLoaded -= SceneLoaded;
    }
    public void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // If the queue was already empty, this load was not requested here, so it must not release
        // the frozen rigidbody.
        bool firstTime = (ToLoadScenes.Count == 0);
        List<SceneStruct> loaded = new List<SceneStruct>();
        // Matches are gathered first because removing from ToLoadScenes inside its own foreach
        // would throw.
        foreach (SceneStruct sceneStruct in ToLoadScenes)
        {
            if (sceneStruct.sceneName == scene.name)
                loaded.Add(sceneStruct);
        }
        foreach (SceneStruct item in loaded)
        {
            ToLoadScenes.Remove(item);
        }
        // Physics is restored only when this call empties a queue that was non-empty.
        if (setKinematic && !firstTime && ToLoadScenes.Count == 0)
        {
            setKinematic = false;
            PlayerStats.instance.transform.GetComponent<Rigidbody>().isKinematic = false;
        }
    }
    public void GetMap()
    {
        scenesStruct.Clear();
        // Each segment is a root cell plus an x-by-z extent. For example, root (2,3) with x=2, z=1
        // and scale 10 gives "2_3" at (20,0,30) and "3_3" at (30,0,30).
        List<WorldSegment> list = XmlSerial.ReadXml<List<WorldSegment>>(Application.persistentDataPath + "/globalMap.xml");
        foreach (WorldSegment segment in list)
        {
            for (int x = 0; x < segment.x; x++)
            {
                for (int z = 0; z < segment.z; z++)
                {
                    scenesStruct.Add(new SceneStruct
                    {
                        coords = new Vector3((segment.root.x + x) * segmentScale, 0.0f, (segment.root.z + z) * segmentScale),
                        sceneName = segment.root.x + x + "_" + (segment.root.z + z),
                        bundleName = segment.bundleName.ToLower()
                    });
                }
            }
        }
    }

    void PlayerUpdate()
    {
        if (player == null)
            return;
        // All three conditions are needed: enough movement, no pending counter and no outstanding
        // scene loads.
        if ((Vector3.Distance(GetProectedPosition(player.position), oldPos) > changeStep * segmentScale) && newCubes == 0 && ToLoadScenes.Count == 0)
            ChangeWorld();

        UnloadScenes();
    }
    void UnloadScenes()
    {
        // Walks backwards so removing index i does not shift entries that are still unvisited.
        for (int i = scenesToRemove.Count - 1; i >= 0; i--)
        {
            if (SceneManager.GetSceneByName(scenesToRemove[i]).isLoaded)
                SceneManager.UnloadScene(scenesToRemove[i]);
            scenesToRemove.Remove(scenesToRemove[i]);
        }
    }
    void OnLevelLoaded()
    {
        setKinematic = true;
        // Freezes the player so it cannot fall before the surrounding scenes exist.
        PlayerStats.instance.transform.GetComponent<Rigidbody>().isKinematic = true;

        StartCoroutine(WaitButton());

    }
    private IEnumerator WaitButton()
    {
        // Waits for ContentManager, which performs the actual bundle loads.
        while (!ContentManager.Instance)
            yield return null;

        Transform playerTransform = PlayerStats.instance.transform;
        oldPos = GetProectedPosition(playerTransform.position);

        for (int i = 0; i < scenesStruct.Count; i++)
        {
            if (Vector3.Distance(oldPos, scenesStruct[i].coords) < visibility * segmentScale)
            {
                // Besides each cell, a scene named after the cell's bundle is queued so it loads
                // along with the cells.
                if (!NavMeshScenes.Contains(SceneManager.GetSceneByName(scenesStruct[i].bundleName.ToLower())))
                {
                    SceneStruct sceneStruct = scenesStruct[i];
                    sceneStruct.sceneName = sceneStruct.bundleName.ToLower();
                    ToLoadScenes.Add(sceneStruct);
                    NavMeshScenes.Add(SceneManager.GetSceneByName(scenesStruct[i].bundleName.ToLower()));
                }

                ToLoadScenes.Add(scenesStruct[i]);
            }
        }
        Debug.Log("<color=red>AddScene PRE</color>");
        // isFirst skips the load dialog during the initial load.
        yield return AddScene(ToLoadScenes.ToArray(), true);
        Debug.Log("POST");

        button = false;
        // Assigned only after loading, so PlayerUpdate returns early until now.
        player = playerTransform;
    }

   
    void ChangeWorld()
    {
        scenesToRemove.Clear();

        oldPos = GetProectedPosition(player.position);

        for (int i = 0; i < scenesStruct.Count; i++)
        {
            if (Vector3.Distance(oldPos, scenesStruct[i].coords) < visibility * segmentScale)
            {
                // Loaded in-range cells are skipped, so only missing ones are queued.
                if (SceneManager.GetSceneByName(scenesStruct[i].sceneName).isLoaded)
                    continue;
                ToLoadScenes.Add(scenesStruct[i]);
            }
            else
            { 
                // Out-of-range cells are queued even if they are not loaded; UnloadScenes checks
                // isLoaded itself.
                scenesToRemove.Add(scenesStruct[i].sceneName);

                GameObject fog;
                if (fogs.TryGetValue(scenesStruct[i], out fog))
                {
                    fogs.Remove(scenesStruct[i]);
                    Destroy(fog);
                }
            }
        }
        // Passes a copy because SceneLoaded removes entries from ToLoadScenes while the coroutine
        // runs.
        StartCoroutine(AddScene(ToLoadScenes.ToArray()));
    }
    /// <summary>
    /// Drops height after adding offSet. For example, position (5,2,7) with offSet (0.5,0,-0.5)
    /// gives (5.5,0,6.5).
    /// </summary>
    Vector3 GetProectedPosition(Vector3 vector)
    {
        Vector3 posCorrected = vector;
        posCorrected += offSet;
        posCorrected.y = 0.0f;
        return posCorrected;
    }
    private IEnumerator AddScene(SceneStruct[] scenesToLoad, bool isFirst = false)
    {
        Debug.Log("MyFirst "+ isFirst);
        yield return null;

        Debug.Log("AddScene " + isFirst);
        if (notLoadBundles == null)
            notLoadBundles = new List<string>();

        foreach (SceneStruct sceneStruct in scenesToLoad)
        {

            // Asks only for a bundle that is neither loaded nor loading; the dialog's answer may
            // add it to notLoadBundles just below.
            if (!isFirst)
                if (!AssetBundleManager.IsBundleLoaded(sceneStruct.bundleName) && !AssetBundleManager.IsBundleLoading(sceneStruct.bundleName))
                    yield return ShowMessage(sceneStruct.bundleName, sceneStruct.sceneName, LoadSceneMode.Additive);

            // A declined bundle gets one fog at the cell position instead of a scene load.
            if (notLoadBundles.Contains(sceneStruct.bundleName.ToLower()))
            {
                if (!fogs.ContainsKey(sceneStruct))
                {
                    GameObject fog = Instantiate(Resources.Load<GameObject>("GlobalFog"));
                    fog.transform.position = sceneStruct.coords;
                    fogs.Add(sceneStruct, fog);
                    Debug.Log("FOG!!!");
                }
                continue;
            }

            while (ContentManager.Instance == null)
                yield return null;


            if (!SceneManager.GetSceneByName(sceneStruct.sceneName).isLoaded)
            {
                Debug.Log("AddScene");
                yield return (ContentManager.Instance.LoadSceneAnync(sceneStruct.bundleName, sceneStruct.sceneName, LoadSceneMode.Additive));
            }
        }
    }
    private void ReciveMessage(bool load)
    {
        Debug.LogWarning("ReciveMessage " + load);
        reciveMarker = true;
        loadMessage = load;
    }

    private IEnumerator ShowMessage(string bundleName, string sceneName, LoadSceneMode mode)
    {
        Debug.LogWarning("ShowMessage");
        ContentManager.Instance.indicatior.SetCanvas(true);
        ContentManager.Instance.indicatior.SetTitle(bundleName);
        while (!ErrorDialog.Instance)
            yield return null;
        // Both callbacks close the dialog and report the choice through ReciveMessage.
        ErrorDialog.Instance.SetError("Congratulations! You have found new island. Do you want to load it?", delegate
        {
            ReciveMessage(true);
            ErrorDialog.Instance.SetActive(false);

        }, delegate
        {
            ReciveMessage(false);
            ErrorDialog.Instance.SetActive(false);
        });


        // Waits one frame at a time until a callback has fired.
        while (!reciveMarker)
        {
            Debug.LogWarning("!reciveMarker");
            yield return null;
        }
        reciveMarker = false;
        button = true;
        Debug.LogWarning("loadMessage " + loadMessage);
        // On decline the bundle is recorded, so this and later AddScene calls show fog instead.
        if (!loadMessage)
        {

            Debug.Log("notLoadBundlesAdd " + bundleName);
            if (LocationManager.instance != null)
                LocationManager.instance.notLoadBundles.Add(bundleName);
            yield break;
        }
    }
    /// <summary>
    /// Single-scene variant: it prompts without the isFirst exception, and it places fog after the
    /// load attempt rather than before it.
    /// </summary>
    private IEnumerator AddScene(SceneStruct sceneStruct)
    {
        if (notLoadBundles == null)
            notLoadBundles = new List<string>();

        if (!AssetBundleManager.IsBundleLoaded(sceneStruct.bundleName) && !AssetBundleManager.IsBundleLoading(sceneStruct.bundleName))
            yield return ShowMessage(sceneStruct.bundleName, sceneStruct.sceneName, LoadSceneMode.Additive);

        if (!notLoadBundles.Contains(sceneStruct.bundleName.ToLower()))
        {
            while (ContentManager.Instance == null)
                yield return null;

            Debug.LogWarning("AddScene");
            yield return ContentManager.Instance.LoadSceneAnync(sceneStruct.bundleName, sceneStruct.sceneName, LoadSceneMode.Additive);
        }


        if (notLoadBundles.Contains(sceneStruct.bundleName.ToLower()))
        {
            if (!fogs.ContainsKey(sceneStruct))
            {
                GameObject fog = Instantiate(Resources.Load<GameObject>("GlobalFog"));
                fog.transform.position = sceneStruct.coords;
                fogs.Add(sceneStruct, fog);
                Debug.LogWarning("Added FOG!!!");
            }
        }
    }
}
