/*
 * Builds a changePersonInfo command for the person's name and appearance, identified by token and
 * device id. ProcessCommand returns true when the reply parses into ChangePersonInfoView and false
 * otherwise.
 */
using UnityEngine;

[System.Serializable]
public class ChangePersonInfo
{
    public long personId;
}

[System.Serializable]
public class ChangePersonInfoView
{
    public string cmd;
    public ChangePersonInfo[] data;
}

public class CmdChangePersonInfo : CommandProcessor
{
    public string personToken;
    public string personDeviceId;
    public string personName;
    public byte personGender;
    public string personSkinColor;
    public string personFace;
    public string personHairColor;


    public override bool ProcessCommand(string str)
    {
        ChangePersonInfoView view = JsonUtility.FromJson<ChangePersonInfoView>(str);
        var networkController = NetworkController.Instance;
        if (view != null)
        {

            foreach (ChangePersonInfo data in view.data)
            {
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Omitted arguments default to empty strings and gender 1, so a call with only token and
    /// device id sends persGender 1 rather than 0; as a byte the gender can only range from 0 to
    /// 255.
    /// </summary>
    public CmdChangePersonInfo Data(string persToken, string persDeviceId, string persName = "", byte persGender = 1, string persSkinColor = "", string persFace = "", string persHairColor = "")
    {
        this.CommandName = "changePersonInfo";
        this.personToken = persToken;
        this.personDeviceId = persDeviceId;
        this.personName = persName;
        this.personGender = persGender;
        this.personSkinColor = persSkinColor;
        this.personFace = persFace;
        this.personHairColor = persHairColor;

        return this;
    }
}
