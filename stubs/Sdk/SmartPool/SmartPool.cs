// Stand-in for the SmartPool asset: Spawn reuses a despawned instance of the same prefab or instantiates one; Despawn deactivates it (optionally after a delay).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmartPool : MonoBehaviour
{
    static SmartPool _instance;

    readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();
    readonly Dictionary<GameObject, List<GameObject>> free = new Dictionary<GameObject, List<GameObject>>();

    public static SmartPool Instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<SmartPool>() ?? new GameObject("SmartPool").AddComponent<SmartPool>();
            return _instance;
        }
    }

    // A despawned instance of the prefab, taken off the free list and activated, or a new clone.
    GameObject Take(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (prefab == null) { Debug.LogWarning("SmartPool: Spawn of a null prefab"); return null; }
        List<GameObject> list;
        if (free.TryGetValue(prefab, out list))
        {
            list.RemoveAll(g => g == null);
            if (list.Count > 0)
            {
                GameObject go = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
                go.transform.SetParent(null);
                go.transform.position = position;
                go.transform.rotation = rotation;
                go.SetActive(true);
                return go;
            }
        }
        GameObject clone = Instantiate(prefab, position, rotation);
        prefabOf[clone] = prefab;
        return clone;
    }

    public GameObject Spawn(GameObject prefab)
    {
        return prefab == null ? Take(null, Vector3.zero, Quaternion.identity) : Take(prefab, prefab.transform.position, prefab.transform.rotation);
    }

    public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation) { return Take(prefab, position, rotation); }

    // By item id: the item's prefab under Resources/Items, as the game's other item spawns load it.
    public GameObject Spawn(int id, Vector3 position, Quaternion rotation)
    {
        return Take(Resources.Load("Items/" + System.Enum.GetName(typeof(GameItems.AllItems), id)) as GameObject, position, rotation);
    }

    public GameObject Spawn(GameObject prefab, Transform parent)
    {
        GameObject go = Spawn(prefab);
        if (go != null)
        {
            go.transform.SetParent(parent, false);
            go.transform.localPosition = prefab.transform.localPosition;
            go.transform.localRotation = prefab.transform.localRotation;
        }
        return go;
    }

    public GameObject Spawn(GameObject prefab, Transform parent, Vector3 localScale)
    {
        GameObject go = Spawn(prefab, parent);
        if (go != null) go.transform.localScale = localScale;
        return go;
    }

    public void Despawn(GameObject go)
    {
        if (go == null) return;
        go.SetActive(false);
        GameObject prefab;
        if (!prefabOf.TryGetValue(go, out prefab)) return;
        List<GameObject> list;
        if (!free.TryGetValue(prefab, out list)) free[prefab] = list = new List<GameObject>();
        if (!list.Contains(go)) list.Add(go);
    }

    public void Despawn(GameObject go, float delay)
    {
        if (delay <= 0f) Despawn(go);
        else StartCoroutine(DespawnLater(go, delay));
    }

    IEnumerator DespawnLater(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        Despawn(go);
    }
}
