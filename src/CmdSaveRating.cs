using System;
using UnityEngine;

/// <summary>
/// Saves the player's rating counters (one per Rating.RatingType) on the rating server.
/// Binary reply: [101][1 when saved, else 0].
/// </summary>
public class CmdSaveRating : CommandProcessor
{
    private const byte COMMAND_NUM = 101;

    public string deviceId;
    public string userId;
    public string userName;
    public string country;
    public int score;
    public int vip;
    public int survival;
    public int hunters;
    public int resource;

    private Action _onSaved;

    /// <summary>
    /// onSaved (may be null) runs when the server confirms the save.
    /// </summary>
    public CmdSaveRating(Action onSaved)
    {
        _onSaved = onSaved;
    }

    /// <summary>
    /// Raises NetworkController.RatingSaved when the server confirms.
    /// </summary>
    public override bool ProcessCommand(byte[] data)
    {
        bool saved = data != null && data.Length > 1 && data[0] == COMMAND_NUM && data[1] != 0;
        if (saved)
        {
            NetworkController.Instance.RatingSaved = true;
            if (_onSaved != null)
                _onSaved();
        }
        return saved;
    }

    public CmdSaveRating Data(string deviceId, string userId, string userName, string country, int score, int vip, int survival, int hunters, int resource)
    {
        this.CommandName = "saveRating";
        this.deviceId = deviceId;
        this.userId = userId;
        this.userName = userName;
        this.country = country;
        this.score = score;
        this.vip = vip;
        this.survival = survival;
        this.hunters = hunters;
        this.resource = resource;

        return this;
    }
}
