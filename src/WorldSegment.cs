/*
 * Serializable record of one world-map segment: bundle name, grid x/z and root position, with
 * names derived from them.
 */
using UnityEngine;

[System.Serializable]
public class WorldSegment
{
    /// <summary>
    ///     bundle name (different from scene name)
    /// </summary>
    public string bundleName;

    public bool isBundle;

    public Vector3 root;

    public int x;

    public int z;

    public string sceneName
    {
        get { return this.bundleName.ToLower(); }
    }

    /// <summary>
    /// Joins bundle and coordinates, e.g. "Isle", 2, 5 gives "Isle_2_5".
    /// </summary>
    public string name
    {
        get { return string.Format("{0}_{1}_{2}", this.bundleName, this.x, this.z); }
    }
}
