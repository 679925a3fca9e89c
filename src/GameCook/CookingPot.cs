/*
 * A placeable cooking pot that holds a ranged temperature value. A coroutine raises the value by
 * one each second while SetWarming has marked a fire as near. Placing the pot starts the
 * coroutine. A player entering its trigger also starts it, but only when none is running.
 * Disabling the pot stops the coroutine and clears the handle, so it can be started again. Player
 * entry and exit are broadcast through static events, which CookingSystem listens to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GALMEZA.Interfaces.Survival;
using GALMEZA.Reusable;
using GameItems;



namespace GameCook
{
    public class CookingPot : MonoBehaviour, PlaceAble, IWarm
    {
        private IEnumerator _warming;

        private RangedFloatValue _warm;

        public RangedFloatValue Warm
        {
            // The value is created lazily from maxTemperature on first access, so later changes to
            // maxTemperature do not affect an existing value.
            get { return _warm ?? (_warm = new RangedFloatValue(0f, maxTemperature, 0f)); }
            set { _warm = value; }
        }

        private readonly List<GameFire> fire = new List<GameFire>();
        public float maxTemperature = 300f;
        public bool isFireNear = false;

        public void SetWarming(bool state)
        {
            isFireNear = state;
        }

        public void Place(bool isFromSave = false)
        {
            Debug.Log("Place");
            // Deactivating fires OnDisable, which stops any running coroutine and clears _warming
            // before the new one is started.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            _warming = Warming();
            StartCoroutine(_warming);
            
        }

        IEnumerator Warming()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                if (isFireNear)
                    Warm.CurrentValue += 1;
            }
        }

        private void OnTriggerEnter(Collider _collider)
        {
            if (_collider.CompareTag("Player")) {
                OnCookingTriggerEnter(this);
                // The coroutine is started only when none is running, so repeated entries do not
                // stack warming loops.
                if (_warming == null)
                {
                    _warming = Warming();
                    StartCoroutine(_warming);
                    // A fresh start sets the temperature to 20. The first +1 comes one second
                    // later, and only if a fire is near.
                    Warm.CurrentValue = 20;
                }
            }
        }

        private void OnTriggerExit(Collider _collider)
        {
            if (_collider.CompareTag("Player"))
            {
                OnCookingTriggerExit(this);
            }
        }

        private void OnDisable()
        {
            if (_warming != null)
            {
                StopCoroutine(_warming);
                _warming = null;
            }
        }

        public static event CookingPotHandler onCookingTriggerEnter;
        public static event CookingPotHandler onCookingTriggerExit;

        public static void OnCookingTriggerEnter(CookingPot e)
        {
            if (onCookingTriggerEnter != null)
                onCookingTriggerEnter(e);
        }

        public static void OnCookingTriggerExit(CookingPot e)
        {
            if (onCookingTriggerExit != null)
                onCookingTriggerExit(e);
        }

    }
}
