/*
 * Builds a changePersonLocation command for the local person, flattening position, rotation and
 * direction into floats as CmdChangeLocation does but without object type, object id or location
 * id. ProcessCommand only reports whether the reply parses into ChangePersonLocationView.
 */
using UnityEngine;

public class ChangePersonLocationView
{
  public string cmd;
  public ChangePersonLocation[] data;
}

public class ChangePersonLocation
{
    public int locationId;
}

public class CmdChangePersonLocation : CommandProcessor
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

    public override bool ProcessCommand(string str)
    {
        // Nothing from the reply is kept: the result is true for any string that parses to an
        // object and false when FromJson yields null.
        return JsonUtility.FromJson<ChangePersonLocationView>(str) != null;
    }

    /// <summary>
    /// The player's own location, flattened as in CmdChangeLocation; animationId is the serialized
    /// animator state.
    /// </summary>
    public CmdChangePersonLocation Data(string token, string deviceId, Vector3 position, Quaternion rotation, Vector3 direction, string animationId)
    {
        this.CommandName = "changePersonLocation";
        personToken = token;
        personDeviceId = deviceId;
        posX = position.x;
        posY = position.y;
        posZ = position.z;
        quaternionW = rotation.w;
        quaternionX = rotation.x;
        quaternionY = rotation.y;
        quaternionZ = rotation.z;
        dirX = direction.x;
        dirY = direction.y;
        dirZ = direction.z;
        this.animationId = animationId;

        return this;
    }
}
