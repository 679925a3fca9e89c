namespace GALMEZA.DevTools
{
    /// <summary>
    /// A day preset kept in DayTime's inspector list (a dev tool; the cycle itself runs on DayTime's curves).
    /// </summary>
    [System.Serializable]
    public class DaySettings
    {
    }
}
