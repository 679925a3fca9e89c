using UnityEngine;

/// <summary>
/// Sends the player's current health, warmth, water, food and experience. The reply is only logged.
/// </summary>
public class CmdChangeStats : CommandProcessor
{
    public string personToken;
    public string personDeviceId;
    public float health;
    public float warm;
    public float water;
    public float eat;
    public int experience;

    public CmdChangeStats Data(string token, string deviceId, PlayerStats stats)
    {
        this.CommandName = "changeStats";
        personToken = token;
        personDeviceId = deviceId;
        health = stats.Health.CurrentValue;
        warm = stats.Warm.CurrentValue;
        water = stats.Water.CurrentValue;
        eat = stats.Eat.CurrentValue;
        experience = PlayerStats.Experience;

        return this;
    }
}
