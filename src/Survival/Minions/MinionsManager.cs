/*
 * Tracks which pets are owned as a bit array indexed by Creeps value and builds the pet panel's
 * slots from it. UpdateSlots clears the panel and asks the cloud service for the saved bits. A
 * successful load replaces the bits and spawns one pooled slot per Creeps value. AddCreep sets a
 * bit, rebuilds the slots and writes the bits back to the cloud.
 */
using GALMEZA.Patterns;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survival.Minions
{
    public class MinionsManager : Singleton<MinionsManager>
    {
        [SerializeField]
        private GameObject minionSlotPrefab;
        [SerializeField]
        private Transform slotsRoot;
        [SerializeField]
        private GameObject[] minionsPrefabs;
        
        public const string keyName = "MinionsSave";

        /// <summary>
        /// One bit per Creeps name, all false at first. Value i is treated as bit i.
        /// </summary>
        private System.Collections.BitArray bits = new System.Collections.BitArray(System.Enum.GetNames(typeof(Creeps)).Length);
        private bool isLoaded;   // bits hold the cloud's data: only then may they be saved over it

        private void Start()
        {
            slots.Clear();

            Debug.Log("Minions start");

            DespawnSlots();
        }

        public void UpdateSlots()
        {
            GoogleAnalyticsService.SendEvent("Interface", "petPanel open", "Pets");

            SingletonMonoBehaviour<Core.UI.TipsController>.Instance.SetTip(Localization.GetTip("Wait data load."), Core.UI.TipType.Toast);

            DespawnSlots();

            Debug.Log("Load minions manager data");

            SingletonMonoBehaviour<CloudServicesManager>.Instance.LoadData(keyName, OnGetData);
        }

        private List<GameObject> slots = new List<GameObject>();
        
        private void DespawnSlots()
        {
            Debug.Log("DespawnSlots");
            foreach (var slot in slots)
            {
                SmartPool.Instance.Despawn(slot);
            }

            slots.Clear();
        }

        private void SpawnCreeps()
        {
            DespawnSlots();

            // An empty array, for example from an empty snapshot, is replaced with 32 false bits
            // built from the four bytes of int 0.
            if (bits.Length == 0)
            {
                Debug.LogWarning("[MinionsManager] Minions data is empty!");
                bits = new System.Collections.BitArray(System.BitConverter.GetBytes(0));
            }

            // minionsPrefabs needs an entry for every Creeps value. bits[i] is passed as isActive,
            // so owned pets have no buy panel.
            for (int i = 0; i < System.Enum.GetNames(typeof(Creeps)).Length; i++)
            {
                Debug.Log(i);
                GameObject slot = SmartPool.Instance.Spawn(minionSlotPrefab, slotsRoot, Vector3.one);
                slot.GetComponent<CreepSlot>().Init((Creeps)i, minionsPrefabs[i], bits[i]);

                Debug.Log(slot);

                slots.Add(slot);
            }
        }

        private void OnGetData(GP_SpanshotLoadResult _result)
        {
			// A failed load returns without respawning, so the slots UpdateSlots despawned stay
			// gone.
			if (_result.IsFailed)
            {
                Debug.Log("GP !IsConnected");

                return;
            }
            SetBits(_result);

            SpawnCreeps();
        }

        public void AddCreep(Creeps creep, bool state = true)
        {
            bits[(int)creep] = true;

            // Packs 8 bits per byte with one byte to spare: 5 bits need 1 byte, 16 bits take 3.
            byte[] bytes = new byte[bits.Length / 8 + 1];

            bits.CopyTo(bytes, 0);

            SpawnCreeps();

            // Before a successful load, the new bit lives only in memory.
            if (isLoaded)
                SingletonMonoBehaviour<CloudServicesManager>.Instance.SaveData(keyName, bytes);

            Debug.Log("Save Minions Bits: " + GALMEZA.Patterns.Base.ToBitString(bits));
        }

        private void SetBits(GP_SpanshotLoadResult _result)
        {
			// If the result is neither failed nor succeeded, the old bits are kept and OnGetData
			// still spawns slots from them.
			if (!_result.IsSucceeded)
            {
                Debug.Log("Bytes result empty");

                return;
            }

            // A snapshot gives 8 bits per byte, so Length can be larger than the number of Creeps
            // values.
            this.bits = new System.Collections.BitArray(_result.Snapshot.bytes);
            isLoaded = true;

            Debug.Log("Load Minions Bits: " + GALMEZA.Patterns.Base.ToBitString(bits));
        }
    }
}
