/*
 * Reports the game version; the getter always returns GameVersion.Andriod.
 */
using UnityEngine;

public static class GameVersions  {
	
    public static GameVersion ActualGameVersion
    {
        
        get
        {
            return GameVersion.Andriod;
        }
    }


    
}
