/*
 * Tracks which item is equipped under each equip reference and keeps the player's held weapon in
 * step with it. Equip and unequip requests arrive through EventManager and move items between the
 * inventory and equipedItems. For weapons they also spawn or despawn a model in one hand.
 * EquipWeapon copies the weapon's stats into PlayerAttack and loads the saved durability into
 * _durability. DisDurability and DestroyWeapon write that durability back to the inventory record.
 * DestroyWeapon also runs when _durability reports its minimum, clearing the attack stats and the
 * entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameEvents;
using GameItems;
using UnityEngine;
using GALMEZA.Patterns;
using GALMEZA.Reusable;

public class EquipSystem : MonoBehaviour
{
    private static EquipSystem instance;

    [SerializeField] private List<DB_Core> nearestDrop;
    public Transform rightHand;
    public Transform leftHand;
    [Tooltip("Экипированное оружие")]
    [SerializeField]
    private GameObject _weaponEquiped;
    /// <summary>
    /// Component on the currently spawned weapon; its first items entry supplies the id used to
    /// return the weapon, save its durability and clear its entry.
    /// </summary>
    public DB_Core db_item;

    /// <summary>
    /// EquipWeapon resets this to the range 0..item.durability. While the component is enabled, its
    /// minimum event is wired to DestroyWeapon.
    /// </summary>
    [SerializeField] private RangedFloatValue _durability = new RangedFloatValue(0, 100, 100);

    public static EquipSystem Instance
    {
        get
        {
            // Falls back to a scene search if read before Awake has run; Awake then overwrites the
            // cached value.
            return instance ?? (instance = FindObjectOfType<EquipSystem>());
        }
    }
    public RangedFloatValue Durability { get { return _durability; } }
    /// <summary>
    /// Maps each equip reference to the id of the item occupying it, so at most one item per
    /// reference is equipped.
    /// </summary>
    public Dictionary<EquipReference, int> equipedItems = new Dictionary<EquipReference, int>();
    IEnumerator torchDestroy;
    private void Awake()
    {
        instance = this;
    }
    void OnEnable()
    {
        // Each subscription is undone in OnDisable, so a disabled object stops receiving these
        // events.
        EventManager.Instance.onEquip += equip;
        EventManager.Instance.unequipItem += UnequipItem;
        _durability.OnBecomeMin += DestroyWeapon;
    }
    void OnDisable()
    {
        _durability.OnBecomeMin -= DestroyWeapon;
        EventManager.Instance.onEquip -= equip;
        EventManager.Instance.unequipItem -= UnequipItem;
    }
    void equip(int id)
    {
        EquipItem(id);
        if(Interface_Equip.instance)
        {
            Interface_Equip.instance.Refresh();
        }
    }
    public void AddDrop(DB_Core item)
    {
        nearestDrop.Add(item);
    }
    public void UnequipItem(ItemData equipReference)
    {
        if (equipReference == null) return;

        // The break right after Remove is required, because moving on through a Dictionary after
        // changing it throws. The weapon check below tests the passed ItemData, not the stored
        // entry.
        foreach (var item in equipedItems)
        {
            if (item.Key == equipReference.equip)
            {
                equipedItems.Remove(item.Key);
                if (equipReference.CompareItemType(ItemTypes.Weapon))
                {
                    unEquipWeapon();
                }
                else
                {
                    Debug.Log("UnequipItem" + item.Value);
                    // A non-weapon goes back as one unit of the stored id; weapons are returned by
                    // unEquipWeapon using the spawned model's own id and count.
                    InventoryDB.inventoryDB.AddItem(item.Value, 1, true);
                }
                break;
            }
        }
    }
    public void EquipItem(int id)
    {
        if (id == 0) return;

        ItemData dataToEquip = BalanceManager.GetItemData(id);
        // Clears whatever already holds the same equip reference, so the Add below never meets a
        // duplicate key and the old item returns to inventory.
        UnequipItem(dataToEquip);     
        equipedItems.Add(dataToEquip.equip, id);
        InventoryDB.inventoryDB.RemoveItem(id, 1);
        if (dataToEquip.CompareItemType(ItemTypes.Weapon))
        {
            EquipWeapon(dataToEquip, id);
        }
    }
    /// <summary>
    /// Restores an item while loading. Unlike EquipItem, it neither unequips first nor takes
    /// anything from the inventory, so the equip reference must not already be in equipedItems.
    /// </summary>
    public void EquipItemFromSave(int id)
    {
        if (id == 0) return;
        else Debug.LogWarning(string.Format("EquipFromSave {0} {1} ", id, DB_Core.IdToName(id)));
        ItemData EquipData = BalanceManager.GetItemData(id);
        equipedItems.Add(EquipData.equip, id);

        if (EquipData.CompareItemType(ItemTypes.Weapon))
        {
            EquipWeapon(EquipData, id);
        }
    }

    public static event Action<ItemData> OnWeaponEquip = data => { };
    public void EquipWeapon(ItemData item, int id)
    {
        // Any hand value other than Right selects the left hand.
        var hand = item.hand == EquipHand.Right ? rightHand : leftHand;
        PlayerAttack.instance.anim.SetBool("Right", item.hand == EquipHand.Right);
        _weaponEquiped = SmartPool.Instance.Spawn(Resources.Load("Items/" + DB_Core.IdToName(id)) as GameObject, hand.transform.position, hand.transform.rotation);
        // If nothing spawned, the entry the caller added is dropped so the map does not claim a
        // weapon that is not held.
        if (!_weaponEquiped)
        {
            equipedItems.Remove(item.equip);
            return;
        }
        _weaponEquiped.transform.SetParent(hand.transform);

        _weaponEquiped.layer = Layers.NEARPLANE; // Equipment layer

        // Iterating a Transform visits direct children only, so deeper descendants keep their
        // layer.
        foreach (Transform child in _weaponEquiped.transform)
        {
            child.gameObject.layer = Layers.NEARPLANE;
        }

        db_item = _weaponEquiped.GetComponent<DB_Core>();
        db_item.isPickupAble = false;
        Debug.Log("db_item id:" + db_item.items[0].id);
        OnWeaponEquip(item);
        // An aimRadius of 0 is treated as unset and falls back to 0.75.
        PlayerAttack.instance.aimRaduis = item.aimRadius != 0f ? item.aimRadius : .75f;
        PlayerAttack.instance.attackRange = item.attackRange;
        PlayerAttack.instance.addDamage = item.damageScores;
        PlayerAttack.instance.damageType = item.damageType;
        PlayerAttack.instance.weaponType = item.attackType;
        PlayerAttack.instance.durability = item.durability;
        PlayerAttack.instance.anim.SetBool("isArmed", true);

        // A stored 0 means a fresh weapon. With item.durability 100 and a record of 0 the value
        // starts at 100; with a record of 40 it starts at 40 out of 100.
        int durability = InventoryDB.inventoryDB.GetRecord(id).durability;
        if (durability == 0) 
        { 
            durability = item.durability;
        }
        _durability.SetValues(0, item.durability, durability);
        Interface_AttackButton.instance.SetInfo(_durability.Percents, DB_Core.GetItemSprite(db_item.items[0].id));
    }
    public void unEquipWeapon()
    {
        if (_weaponEquiped == null) return;
        _weaponEquiped.layer = 0; //Item generic layer

        foreach (Transform child in _weaponEquiped.transform)
        {
            child.gameObject.layer = 0;
        }

        InventoryDB.inventoryDB.AddItem(db_item.items[0].id, db_item.items[0].count, true);
        DestroyWeapon();
    }
    /// <summary>
    /// Also the OnBecomeMin handler, so a worn-out weapon is removed without going back to the
    /// inventory.
    /// </summary>
    public void DestroyWeapon()
    {
        PlayerAttack.instance.anim.SetBool("isArmed", false);
        PlayerAttack.instance.addDamage = 0;
        PlayerAttack.instance.attackRange = 0;
        PlayerAttack.instance.damageType = DamageType.Null;
        PlayerAttack.instance.weaponType = WeaponType.Null;
        // Reads weaponType after it was set to Null, so the animator receives the Null value.
        PlayerAttack.instance.anim.SetInteger("AttackGlobalType", (int)PlayerAttack.instance.weaponType);
        InventoryDB.inventoryDB.SetDurability(db_item.items[0].id, (int)_durability.CurrentValue);
        // Removing an absent key does nothing, which covers the case where UnequipItem already
        // removed the entry.
        equipedItems.Remove(BalanceManager.GetItemData(db_item.items[0].id).equip);
        Interface_AttackButton.instance.Disable();
        SmartPool.Instance.Despawn(_weaponEquiped.gameObject);
        _weaponEquiped = null;
    }
    public static Action<float> onWeaponDurabilityChanged = percents => { };
    /// <summary>
    /// Lowers durability and mirrors the truncated integer into the inventory record, then reports
    /// the new percentage. Does nothing when no weapon is held.
    /// </summary>
    public void DisDurability(float disDurability)
    {
        if (_weaponEquiped == null) return;

        _durability.CurrentValue -= disDurability;
        InventoryDB_Record item = InventoryDB.inventoryDB.GetRecord(db_item.items[0].id);
        item.durability = (int)_durability.CurrentValue;
        InventoryDB.inventoryDB.ChangeItem(item);
        onWeaponDurabilityChanged(_durability.Percents);
    }


}
