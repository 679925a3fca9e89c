/*
 * Runs a placeable campfire: Place enables its trigger, lights it and fills its life points, and a
 * coroutine started from Start burns one point per second while lit, despawning the object at
 * zero. Objects implementing IWarm that enter the trigger are collected, and a second coroutine
 * warms them each second while any remain. Changes to the lit state are broadcast through
 * OnChangeFireState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GALMEZA.Interfaces.Survival;

public class GameFire : GameItems.InteractableBase, GameItems.PlaceAble
{
    /// <summary>
    /// Raised with the fire's transform and new lit state each time IsFire is assigned above the
    /// water cutoff, including from OnDisable.
    /// </summary>
    public static event Action<Transform, bool> OnChangeFireState;
    [SerializeField] float lifePoints;
    [SerializeField] float maxPoints = 600;
    [SerializeField] Renderer lifeMaterail;
    [SerializeField] GameObject lifeIndicator, fireObject;
    [SerializeField] Light light;
    [SerializeField] AudioSource audio;
    [SerializeField] Collider trigger;

    public override float interactTime
    {
        get { return 1; }
    }
    public override bool canInteract
    {
        // Interaction is available only once Place has enabled the trigger collider.
        get { return trigger.enabled;}
    }

    public override GameObject icon { get; set; }

    public override string path
    {
        get { return GameItems.IconPath.FireIcon.ToString(); }
    }

    bool _fire;

    /// <summary>
    /// Kept free of duplicates by OnTriggerEnter removing before adding, and its count decides
    /// whether RadiateHeat runs.
    /// </summary>
    public List<IWarm> WarmableObjects = new List<IWarm>();

	
    public bool IsFire
    {
        get { return gameObject.activeInHierarchy && _fire; }
        set
        {
          
           // Assignments are ignored when the fire sits more than 0.1 below GameWater.WaterLevel,
           // so state, light, sound and event all stay unchanged.
           if(transform.position.y < GameWater.WaterLevel - 0.1f)
           {
               return;
           }
            _fire = value;
            light.enabled = value; 
            if(fireObject)
                fireObject.SetActive(value);
            audio.enabled = value;
            if (OnChangeFireState != null)
                OnChangeFireState(transform, value);
        }
    }

    void OnDisable()
    {
        IsFire = false;
    }

    bool _started;
    /// <summary>
    /// Coroutines stop on disable, so re-enabling restarts the burn loop, and _started skips the
    /// first enable, when Unity calls Start itself.
    /// </summary>
    void OnEnable()
    {
        if (_started)
            StartCoroutine(Start());
    }

    IEnumerator Start()
    {
        _started = true;
        while(true)
        {
            if(IsFire)
            {
                yield return new WaitForSeconds(1);
                lifePoints--;
                if(lifePoints <=0)
                {
                    SmartPool.Instance.Despawn(gameObject);
                }

                if(lifeIndicator.activeSelf)
                {
                    // The cutoff grows as life drains: with maxPoints 600 and lifePoints 450 it is
                    // 1 - 450/600 = 0.25.
                    lifeMaterail.material.SetFloat("_Cutoff", 1 - lifePoints / maxPoints);
                }
               
            }
            yield return null;
        }
    }
    
    public void Place(bool isFromSave = false)
    {
        trigger.enabled = true;
        IsFire = true;
        lifePoints = maxPoints;
    }

    public override void Use()
    {
        IsFire = !IsFire;
    }

    public void SetIndicatorActive(bool state)
    {
        lifeIndicator.SetActive(state);
    }

    const float RADIATE_VALUE = 3;
    IEnumerator _radiateHeat;
    WaitForSeconds _radiateRate = new WaitForSeconds(1);
    public IEnumerator RadiateHeat()
    {
        while (true)
        {
            yield return _radiateRate; 
            // Each second, cooking pots learn the lit state, and while lit every listed object
            // gains RADIATE_VALUE (3) warmth.
            for (int i = 0; i < WarmableObjects.Count; i++)
            {
                if (WarmableObjects[i] is GameCook.CookingPot) ((GameCook.CookingPot)WarmableObjects[i]).SetWarming(IsFire);
                if (IsFire)
                    WarmableObjects[i].Warm.CurrentValue += RADIATE_VALUE;
            }
          
        }
    }

    void UpdateWarmable()
    {
      
        Debug.Log(gameObject.name + " WarmableObjects: " + WarmableObjects.Count);
        if (WarmableObjects.Count > 0)
        {
            // The stored enumerator keeps a second copy from starting, and it is cleared when the
            // list empties so a later entry restarts it.
            if (_radiateHeat == null)
            {
                _radiateHeat = RadiateHeat();
                StartCoroutine(_radiateHeat);
            }

        }
        else
        {

            if (_radiateHeat != null)
            {
                StopCoroutine(_radiateHeat);
                _radiateHeat = null;
            }
        }
     
    }

    void OnTriggerEnter(Collider collider)
    {
        IWarm warm = collider.GetComponent<IWarm>();
        if(warm != null)
        {
            WarmableObjects.Remove(warm);
            WarmableObjects.Add(warm);
            UpdateWarmable();

        }
       
    }

    void OnTriggerExit(Collider collider)
    {
        IWarm warm = collider.GetComponent<IWarm>();
        if (warm != null)
        {
            WarmableObjects.Remove(warm);
            if (warm is GameCook.CookingPot) ((GameCook.CookingPot)warm).SetWarming(false);
            UpdateWarmable();
        }
    }

}
