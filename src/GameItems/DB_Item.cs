using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

namespace GameItems
{
    #region defs
    /// <summary>
    /// Данные о предмете в игре
    /// </summary>
    [System.Serializable]
    public class ItemData : EventArgs
    {
        #region properties

        /// <summary>
        /// id предмета
        /// </summary>
        [SerializeField]
        public int id { get; set; }
        /// <summary>
        /// type предмета
        /// </summary>
        [SerializeField]
        public AllItems _typeItem { get; set; }
        /// <summary>
        /// name предмета
        /// </summary>
        [SerializeField]
        public string nameRes { get; set; }

        /// <summary>
        /// количество
        /// </summary>
        [SerializeField]
        public int count { get; set; }

        /// <summary>
        /// Реализация слота - правая, левая рука
        /// </summary>
        public EquipHand hand { get; set; }
        /// <summary>
        /// Типы предметов (оружие, руда, еда, шлем и т.д) можеть состоять из нескольких значений
        /// </summary>
        public ItemTypes[] itemType { get; set; }

        /// <summary>
        /// Тип урона (физ, лед, огонь, пусто)
        /// </summary>
        public DamageType damageType { get; set; }
        /// <summary>
        /// Тип атаки (резка, наносить урон)
        /// </summary>
        public WeaponType attackType { get; set; }
        public float attackRange { get; set; }
        public float aimRadius { get; set; }

        /// <summary>
        /// Баллы, которые полусит игрок при использовании таких предметов, как кроль 
        /// </summary>
        public int eatScores { get; set; }
        public int healthScores { get; set; }
        public int damageScores { get; set; }
        public int waterScores { get; set; }

        /// <summary>
        /// Время в секундах для крафта предмета
        /// </summary>
        public float craftTime { get; set; }

        /// <summary>
        /// Куда определен предмет(головы, рук, ног)
        /// </summary>
        public EquipReference equip { get; set; }
        /// <summary>
        /// Количество предметов, которые можно собрать до заполнения слота (можно добывать объемом)
        /// </summary>
        public int stackCount { get; set; }

        /// <summary>
        /// Объекты, на которые может реагировать атакующий предмет.
        /// </summary>
        public byte targetLock { get; set; }
        /// <summary>
        /// Количество сделанных атак до поломки предмета
        /// </summary>
        public int durability { get; set; }

        /// <summary>
        /// Always returns 16 member array at most. We only have 9 targetTypes at this time.
        /// </summary>
        public BitArray canAttackTarget
        {
            get
            {
                return new BitArray( BitConverter.GetBytes( (short)targetLock ) );
            }
        }
        #endregion

        /// <summary>
        /// Переопределение для логов
        /// </summary>
        public override string ToString()
        {
            return string.Format( "[Item: itemType {0},damageType {1}, eatScores{2},healthScores{3} ]",
                itemType, damageType, eatScores, healthScores );
        }
        /// <summary>
        /// Сравнивает тип предмета с определенным типом
        /// </summary>
        public bool CompareItemType( ItemTypes type )
        {
            if( itemType != null )
                return itemType.Any( obj => { return obj == type; } );
            else
                Debug.LogWarning( "NotFoundType" + type.ToString() );
            return false;
        }

        public InventoryDB_Record GetRecord()
        {
            var item = new InventoryDB_Record();
            item.id = id;
            item.name = nameRes;
            item.count = count;
            return item;
        }   

        public ItemDataDB[] ToDB()
        {
            var list = new List<ItemDataDB>();
            if( itemType != null )
            {
                list.AddRange( itemType.Select( t => new ItemDataDB
                    {
                        id = id,
                        _typeItem = ( (AllItems)id ).ToString(),

                        hand = (int)hand,
                        itemType = (int)t,
                        damageType = (int)damageType,

                        attackType = (int)attackType,
                        attackRange = attackRange,

                        eatScores = eatScores,
                        healthScores = healthScores,
                        damageScores = damageScores,
                        waterScores = waterScores,
                        craftTime = craftTime,

                        equip = (int)equip,
                        stackCount = stackCount,

                        targetLock = targetLock,
                        durability = durability,
                    } ) );
            }
            else
            {
                list.Add( new ItemDataDB
                {
                    id = id,
                    _typeItem = ( (AllItems)id ).ToString(),

                    hand = (int)hand,
                    damageType = (int)damageType,

                    attackType = (int)attackType,
                    attackRange = attackRange,

                    eatScores = eatScores,
                    healthScores = healthScores,
                    damageScores = damageScores,
                    waterScores = waterScores,
                    craftTime = craftTime,

                    equip = (int)equip,
                    stackCount = stackCount,

                    targetLock = targetLock,
                    durability = durability,
                } );
            }
            return list.ToArray();
        }
    }
    #endregion

    public class ItemDataDB
    {
        #region ID
        #region Serialize
        public int id { get; set; }
        public string _typeItem { get; set; }

        public int hand { get; set; }
        public int itemType { get; set; }
        public int damageType { get; set; }

        public int attackType { get; set; }
        public float attackRange { get; set; }

        public int eatScores { get; set; }
        public int healthScores { get; set; }
        public int damageScores { get; set; }
        public int waterScores { get; set; }
        public float craftTime { get; set; }

        public int equip { get; set; }
        public int stackCount { get; set; }

        /// <summary>
        /// Объеты, на который реагирует атака предмета
        /// </summary>
        public byte targetLock { get; set; }

        public int durability { get; set; }
        #endregion
        #endregion

        public static implicit operator ItemData( ItemDataDB d )
        {
            var item = new ItemData();

            item.id = d.id;
            item._typeItem = (AllItems)d.id;
            item.attackRange = d.attackRange;

            item.hand = (EquipHand)d.hand;
            item.itemType = new ItemTypes[] { (ItemTypes)d.itemType };
            item.damageType = (DamageType)d.damageType;

            item.attackType = (WeaponType)d.attackType;

            item.eatScores = d.eatScores;
            item.healthScores = d.healthScores;
            item.damageScores = d.damageScores;
            item.waterScores = d.waterScores;
            item.craftTime = d.craftTime;

            item.equip = (EquipReference)d.equip;
            item.stackCount = d.stackCount;

            item.targetLock = d.targetLock;
            item.durability = d.durability;
            return item;
        }
    }
}
