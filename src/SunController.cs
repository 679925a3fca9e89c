/*
 * Wraps the shared DayTime cycle so others can read and set the time of day and test for night.
 * Each frame it sends an angle taken from the cycle's fraction to the event manager. A static
 * priority list lets pause requests with a higher priority hold time stopped against resume calls
 * with a lower one.
 */
using System.Collections.Generic;
using UnityEngine;
using GALMEZA.Patterns;

public class SunController : MonoBehaviour
{
    private static SunController instance = null;

    [SerializeField]
    public static float dayLong = 1800;

    [SerializeField]
    private Stage stage;

    [SerializeField]
    private float currenDayTime;

    [SerializeField]
    public TOD_Time timeController;

    public Transform sunAxis;
    public Transform moonSprite;
    public Light sun;
    public Light moon;

    public float dayPercents;

    public Color nightColor;

    public const float MORNING_TIME = 500;
    public const float NIGHT_TIME = 2000;

    private bool NightCheck = false;

    private enum Stage
    {
        Morning,
        Day,
        Evening,
        Night
    }

    /// <summary>
    /// Returns the cached instance, else any SunController in the scene, else a new GameObject
    /// carrying one.
    /// </summary>
    public static SunController Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<SunController>();

            if (instance != null)
                return instance;

            GameObject go = new GameObject("SunController");
            instance = go.AddComponent<SunController>();
            Debug.Log("[Created SunController].");
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    public static bool IsNight
    {
        get
        {
            // Night is a cycle value below 500 or above 2000. So 300 and 2100 are night, and 1200
            // is day.
            return Singleton<DayTime>.Instance.DayCycle.CurrentValue < MORNING_TIME |
                Singleton<DayTime>.Instance.DayCycle.CurrentValue > NIGHT_TIME;
        }
    }

    public void SetDayTime(float dayTime)
    {
        Singleton<DayTime>.Instance.DayCycle.CurrentValue = dayTime;
    }

    public static float GetDayTime()
    {
        return Singleton<DayTime>.Instance.DayCycle.CurrentValue;
    }

      public void SetTimeScale(float scale)
    {
        SetTimeScale(scale, 0);
    }

    static List<int> Priority = new List<int>();

    [EditorCallAttribute]
    public static void SetTimeScale(float scale, int priority = 0)
    {
        if (scale == 0)
            Priority.Add(priority);
        else
            Priority.Remove(priority);

        for (int i = 0; i != Priority.Count; ++i)
            if (Priority[i] > priority) return;

        Time.timeScale = scale;
    }

    private void Update()
    {
        UpdateInterfaceTime();
    }

    private void UpdateInterfaceTime()
    {
        // Sends the cycle fraction as a negative angle, so Percents 0.25 gives -90.
        GameEvents.EventManager.Instance.UpdateInterfaceTime((-360f * Singleton<DayTime>.Instance.DayCycle.Percents));
    }
}
