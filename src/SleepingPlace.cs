/*
 * A bed the player interacts with for one second. Use sleeps only at night and shows an error
 * otherwise; the interaction icon is despawned in both cases. Sleeping starts a black interface
 * fade. Halfway through it advances the day cycle, clears extra pickups, restores health, sets
 * warmth to half and moves the respawn point to the player.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using GameItems;
using GALMEZA.Reusable;

public class SleepingPlace : InteractableBase
{

    public override GameObject icon { get; set; }

    public override float interactTime
    {
        get
        {
            return 1;
        }
    }

    public override string path
    {
        get
        {
            return IconPath.SleepIcon.ToString();
        }
    }

    public override bool canInteract
    {
        get
        {
            return gameObject.activeInHierarchy;
        }
    }

    public override void Use()
    {
        Sleep();
    }

    public void Sleep()
    {
        if (SunController.IsNight)
        {
            StartCoroutine(Sleeping());
        }
        else
        {
            ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.CantSleep);
        }

        DespawnIcon();
    }

    public IEnumerator Sleeping()
    {
        StartCoroutine(InterfaceController.Instance.InterfaceSleep(3, Color.black));

        // The realtime wait still elapses when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(1.5f);

        RangedFloatValue dayCycle = GALMEZA.Patterns.Singleton<DayTime>.Instance.DayCycle;
        // Wraps around MaxValue. For example, with CurrentValue 1000 and MaxValue 1440, (1000 +
        // 800) % 1440 = 360.
        dayCycle.CurrentValue = (dayCycle.CurrentValue + 800) % dayCycle.MaxValue;

        PickupTrigger.instance.RemoveExtras();

        PlayerStats.instance.Health.CurrentValue = PlayerStats.instance.Health.MaxValue;
        // Warmth is set to half of its maximum, not filled.
        PlayerStats.instance.Warm.CurrentValue = (PlayerStats.instance.Warm.MaxValue / 2);

        PlayerStats.instance.spawnPlace = PlayerStats.instance.transform.position;
    }
}
