/*
 * Builds a changeLocation command for any object, identified by objectType, objectId and
 * nativeLocationId. Its position, rotation and direction are flattened into separate floats
 * alongside an animation id. ProcessCommand returns true when the reply parses into
 * ChangeLocationView, false otherwise.
 */
using UnityEngine;

[System.Serializable]
public class ChangeLocationView
{
  public string cmd;
  public ObjectInfo[] data;
}

public class CmdChangeLocation : CommandProcessor
{
  public string personToken;
  public string personDeviceId;
  public float posX;
  public float posY;
  public float posZ;
  public float quaternionW;
  public float quaternionX;
  public float quaternionY;
  public float quaternionZ;
  public float dirX;
  public float dirY;
  public float dirZ;
  public string animationId;
  public short objectType;
  public int nativeLocationId;
  public long objectId;

  public override bool ProcessCommand(string str)
  {
      var networkController = NetworkController.Instance;
      ChangeLocationView view = JsonUtility.FromJson<ChangeLocationView>(str);
      if (view != null)
      {
        foreach (ObjectInfo data in view.data)
        {
        }
        return true;
      }

      return false;
  }

  /// <summary>
  /// Vectors and the quaternion are split component by component so the command holds only plain
  /// numbers. The quaternion is stored w first: Quaternion.identity gives quaternionW 1 and
  /// quaternionX, quaternionY and quaternionZ 0.
  /// </summary>
  public CmdChangeLocation Data(string token, string deviceId, Vector3 position, Quaternion rotation, Vector3 direction, string animationId, short objectType, int nativeLocationId, long objectId)
  {
    this.CommandName = "changeLocation";
    personToken = token;
    personDeviceId = deviceId;
    this.posX = position.x;
    this.posY = position.y;
    this.posZ = position.z;
    this.quaternionW = rotation.w;
    this.quaternionX = rotation.x;
    this.quaternionY = rotation.y;
    this.quaternionZ = rotation.z;
    this.dirX = direction.x;
    this.dirY = direction.y;
    this.dirZ = direction.z;
    this.animationId = animationId;
    this.objectType = objectType;
    this.nativeLocationId = nativeLocationId;
    this.objectId = objectId;

    return this;
  }
}
