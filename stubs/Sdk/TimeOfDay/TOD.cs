// Stand-in for the Time of Day asset: TOD_Sky keeps the cycle (hour, day), TOD_Time advances it with game time.
using System;
using UnityEngine;

[Serializable]
public class TOD_CycleParameters
{
    public float Hour = 12f;
    public int Day = 1;
    public int Month = 1;
    public int Year = 2000;
}

public class TOD_Sky : MonoBehaviour
{
    public static TOD_Sky Instance { get; private set; }

    public TOD_CycleParameters Cycle = new TOD_CycleParameters();

    void OnEnable() { Instance = this; }
    void OnDisable() { if (Instance == this) Instance = null; }
}

public class TOD_Time : MonoBehaviour
{
    public float DayLengthInMinutes = 30f;
    public bool ProgressTime = true;

    TOD_Sky sky;

    void Start() { sky = GetComponent<TOD_Sky>(); }

    // Adds the hours of this frame; passing midnight moves the date on by a day.
    void Update()
    {
        TOD_Sky s = sky != null ? sky : TOD_Sky.Instance;
        if (!ProgressTime || s == null || DayLengthInMinutes <= 0f) return;
        TOD_CycleParameters c = s.Cycle;
        DateTime date = new DateTime(Math.Max(1, c.Year), Math.Clamp(c.Month, 1, 12), 1).AddDays(Math.Max(1, c.Day) - 1).AddHours(c.Hour + Time.deltaTime * 24f / (DayLengthInMinutes * 60f));
        c.Year = date.Year; c.Month = date.Month; c.Day = date.Day;
        c.Hour = (float)date.TimeOfDay.TotalHours;
    }
}
