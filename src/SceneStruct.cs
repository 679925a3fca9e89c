/*
 * Serializable record of a position, a scene name and a bundle name.
 */
using System;
using UnityEngine;

[Serializable]
public struct SceneStruct {
    public Vector3 coords;
    public string sceneName;
    public string bundleName;
}
