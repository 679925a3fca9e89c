using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using GameItems;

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
            return (SunController.IsNight);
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

        DespawnIcon();
    }

    public IEnumerator Sleeping()
    {
        StartCoroutine(InterfaceController.Instance.InterfaceSleep(3, Color.black));

        yield return new WaitForSecondsRealtime(1.5f);

        GALMEZA.Patterns.Singleton<DayTime>.Instance.DayCycle.CurrentValue += 800;

        PickupTrigger.instance.RemoveExtras();

        PlayerStats.instance.Health.CurrentValue = PlayerStats.instance.Health.MaxValue;
        PlayerStats.instance.Warm.CurrentValue = (PlayerStats.instance.Warm.MaxValue / 2);

        PlayerStats.instance.spawnPlace = PlayerStats.instance.transform.position;
    }
}
