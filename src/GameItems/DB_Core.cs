/*
 * A world object that grants inventory items when the player picks it up, plus static helpers that
 * map item ids to enum names, sprites and prefabs. Use and TutorialUse follow the same sequence.
 * GetDrop rolls each entry in items against its rate and merges rolled entries that share an id.
 * The result is logged, added to the rating and the inventory, gotDrop is raised, and an icon
 * effect plays. The pointer and the object then go back to SmartPool unless DontDestroyOnUse is
 * set. Pickup is switched off, and after reuse seconds SetPickupable turns it back on.
 * SourceFromGoName fills items from BalanceManager using the object's name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using GameEvents;


namespace GameItems
{
    /// <summary>
    /// Plain holder of an item id, a count and a craft-time snapshot, with no logic of its own.
    /// </summary>
    public class CraftSaveData
    {
        public int ID;
        public int Count;
        public float snapshotCraftTime;
    }

    [System.Serializable,ExecuteInEditMode]
    public class DB_Core : InteractableBase
    {
        /// <summary>
        /// The drop table that GetDrop rolls against. Use also reads items[0].name for analytics,
        /// so Use needs at least one entry.
        /// </summary>
        public Item[] items;

        /// <summary>
        /// Время для подбора
        /// </summary>
        public float pickupTime = 1;
        /// <summary>
        /// Backs canInteract. Use clears it, and it becomes true again through SetPickupable or
        /// SourceFromGoName.
        /// </summary>
        [Space( 15f )]
        public bool isPickupAble = false;
        /// <summary>
        /// When true, Use keeps the object in the scene instead of returning it to SmartPool, so
        /// with reuse &gt; 0 the same source can be gathered again.
        /// </summary>
        public bool DontDestroyOnUse = false;
        /// <summary>
        /// Seconds before pickup is re-enabled after use. Zero or less leaves pickup off.
        /// </summary>
        public float reuse = 0f;


        [SerializeField]
        private GameObject pointer;
        private bool destroyThisOnUse;

        public DB_Core( params int[] id )
        {

        }
        #region interface

        public override bool canInteract
        {
            get
            {
                return isPickupAble;
            }
        }
        public override float interactTime
        {
            get
            {
                return pickupTime;
            }
        }
        public override GameObject icon { get; set; }

        public override string path
        {
            get { return IconPath.PickUpIcon.ToString(); }
        }
        #endregion

        public void Despawn()
        {
            SmartPool.Instance.Despawn( this.gameObject );
        }

        public void SetPointer( GameObject pointer )
        {
            this.pointer = pointer;
        }

        /// <summary>
        /// The null check makes repeated calls harmless, and clearing the field keeps the same
        /// pooled pointer from being despawned twice.
        /// </summary>
        public void DespawnPointer()
        {
            if( pointer == null ) return;
            SmartPool.Instance.Despawn( pointer );
            pointer = null;
        }
        /// <summary>
        /// Same steps as Use without sending the analytics event.
        /// </summary>
        public override void TutorialUse()
        {
            // The drop is granted first, using the object's position for the effect, before the
            // pointer and the object are despawned.
            GetDrop( transform.position );
            DespawnPointer();
            if( !DontDestroyOnUse ) Despawn();
            // Cleared so that canInteract reports false until pickup is re-enabled.
            isPickupAble = false;

            if( PickupTrigger.instance != null ) PickupTrigger.instance.RemoveExtras();
            if( reuse > 0 ) StartCoroutine( SetPickupable( reuse ) );
        }
        public override void Use()
        {
            GetDrop( transform.position );

            DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
            // Only the first table entry names the analytics event, even when several items drop.
            parameters.AddParam( "item", items[0].name );
            parameters.AddParam( "Level", PlayerStats.CurrentLevel );
            DevToDev.Analytics.CustomEvent( "Item Collected", parameters );

            DespawnPointer();
            if( !DontDestroyOnUse ) Despawn();
            isPickupAble = false;

            if( PickupTrigger.instance != null ) PickupTrigger.instance.RemoveExtras();
            if( reuse > 0 ) StartCoroutine( SetPickupable( reuse ) );
        }

        private IEnumerator SetPickupable( float waitTime )
        {
            yield return new WaitForSeconds( waitTime );
            isPickupAble = true;
        }

        /// <summary>
        /// Looks up the balance resource by the object's name cut at the first '(' (for example
        /// "Stone(Clone)" becomes "Stone"). If no resource is found, items stays unchanged. If the
        /// resource yields at least one item, the pickup flag comes from the argument and
        /// pickupTime is forced to 3 seconds.
        /// </summary>
        public void SourceFromGoName( bool isPickupable )
        {
            BalanceManager.Resource res = BalanceManager.GetItemRes( gameObject.name.Split( '(' )[0] );
            if( res == null ) return;
            items = BalanceManager.ToItems( res.files );
            if( items.Length > 0 )
            {
                isPickupAble = isPickupable;
                pickupTime = 3f;
            }
        }

        /// <summary>
        /// Editor context-menu variant that always makes the object pickable when items are found.
        /// </summary>
        [ContextMenu( "SourceFromGoName" )]
        public void SourceFromGoName()
        {
            BalanceManager.Resource res = BalanceManager.GetItemRes( gameObject.name.Split( '(' )[0] );
            if( res == null ) return;
            items = BalanceManager.ToItems( res.files );
            if( items.Length > 0 )
            {
                isPickupAble = true;
                pickupTime = 3f;
            }
        }

        public void Init( bool isPickupable )
        {
            SourceFromGoName( isPickupable );
        }
        private void Start()
        {
            // Re-sources only objects that start pickable with more than one entry. The
            // short-circuit means items is read only when isPickupAble is true, so items must be
            // non-null in that case.
            if( isPickupAble && items.Length > 1 )
                Init( isPickupAble );
        }

        /// <summary>
        /// Raised only when at least one item actually dropped.
        /// </summary>
        public static event Action gotDrop;
        /// <summary>
        /// Получить дроп, который записан. 
        /// </summary>
        /// <param name="pos">Если позиция (0,0,0) - эффект подбора не отображается, иначе - отобразят эффект подбора</param>
        public void GetDrop( Vector3 pos )
        {
            var drop = new List<Item>();
            foreach( var item in this.items )
            {
                // Random.value is in [0,1] and an entry is skipped when the roll exceeds its rate.
                // A rate of 1 always drops, and 0.25 drops about a quarter of the time.
                var chance = UnityEngine.Random.value;
                if( chance > item.rate ) continue;

                // Entries sharing an id merge into one drop entry. For example, id 5 with count 2
                // and id 5 with count 3 both rolling in give one entry with count 5.
                Item existing = drop.FirstOrDefault( x => x.id == item.id );
                if( existing == null )
                {
                    drop.Add( item.CreateCopy() );
                }
                else
                {
                    existing.count += item.count;
                }
            }
            //Analytics logic
            foreach (var item in drop) {
                ItemsLogManager.instance.AddLog (item.id, item.count);
            }

            // Total count across all dropped items. The rating is still applied with 0 when
            // nothing dropped.
            int count = drop.Sum(it => it.count);
            SingletonMonoBehaviour<Rating.RatingController>.Instance.ApplyValue( Rating.RatingType.RESOURCE, count );

            InventoryDB.inventoryDB.AddItems<InventoryDB_Record>( drop.ToArray() );

            if( drop.Count > 0 && gotDrop != null ) gotDrop();

            // Only the first dropped item's icon is shown, and passing Vector3.zero grants the
            // drop with no effect at all.
            if( pos != Vector3.zero && drop.Count > 0 )
                PickupEffect( drop[0].id, pos );

            
        }

        /// <summary>
        /// Показать эффект (полоска летит к инвентарю игрока)
        /// </summary>
        /// <param name="id">Спрайт предмета</param>
        /// <param name="pos">Позиция объекта</param>
        protected void PickupEffect( int id, Vector3 pos )
        {
            // Returns with no effect when no camera is available. Otherwise the world position is
            // turned into a viewport position for the flying icon.
            if( SettingsController.Instance.GetNPCamera() == null ) return;

            var args = new Effect2DMoveIconArgs
            {
                ViewportPosition = SettingsController.Instance.GetNPCamera().WorldToViewportPoint( pos ),
                Icon = GetItemSprite( id )
            };
            RootMotion.Singleton<EffectController>.instance.CreateEffect( Effect2DType.MoveIcon, args );
        }

        private static Sprite[] _itemsSprites;
        private const string spriteSheetPath = "ItemsSheet";
        public static Sprite[] itemsSprites
        {
            get
            {
                // The sheet is loaded on the first access and cached for every later lookup.
                return _itemsSprites ?? ( _itemsSprites = Resources.LoadAll<Sprite>( spriteSheetPath ) );
            }
        }

        /// <summary>
        /// Case-insensitive linear search over the sheet. On a miss it logs a warning and returns
        /// null.
        /// </summary>
        public static Sprite GetItemSprite( string name )
        {
            foreach( var sprite in itemsSprites )
            {
                if( sprite.name.ToUpper() == name.ToUpper() ) return sprite;
            }

            Debug.LogWarningFormat( "[Cant get icon] name: {0}", name );
            return null;
        }
        public static Sprite GetItemSprite( int id )
        {
            return GetItemSprite( IdToName( id ) );
        }
        public static Sprite GetItemSprite( Item item )
        {
            return GetItemSprite( IdToName( item.id ) );
        }

        private const string itemsPath = "Items/";
        /// <summary>
        /// Loads the prefab at Resources path "Items/" plus the name and returns a new instance of
        /// it.
        /// </summary>
        public static GameObject GetItem( string name )
        {
            return (GameObject)GameObject.Instantiate( Resources.Load( itemsPath + name ) );
        }
        public static GameObject GetItem( int id )
        {
            return GetItem( IdToName( id ) );
        }

        public static string IdToName( int id )
        {
            return Enum.GetName( typeof( AllItems ), id );
        }

        /// <summary>
        /// Compares the name with the enum text of each integer from -10 up to but excluding
        /// AllItems.Last and returns the first match. If nothing matches, it logs an error and
        /// returns 0.
        /// </summary>
        public static int NameToId( string name )
        {
            for( int i = -10; i < (int)AllItems.Last; i++ )
            {
                if( name == ( (AllItems)i ).ToString() )
                    return i;
            }
            Debug.LogError( name + "Name not found : " + name );
            return 0;
        }

        /// <summary>
        /// Returns the item's integer value when it lies in [-10, AllItems.Last). Otherwise it logs
        /// an error and returns 0.
        /// </summary>
        public static int ItemToId( AllItems item )
        {
            for( int i = -10; i < (int)AllItems.Last; i++ )
            {
                if( (int)item == i ) return i;
            }
            Debug.LogError( "Name not found : " + item );
            return 0;
        }

        /// <summary>
        /// Record for a single unit of the item.
        /// </summary>
        public static InventoryDB_Record GetRecord( int id )
        {
            var item = new InventoryDB_Record();
            item.id = id;
            item.name = IdToName( id );
            item.count = 1;
            return item;
        }

        /// <summary>
        /// The count comes from the item, but the name is always derived from the id through the
        /// enum.
        /// </summary>
        public virtual InventoryDB_Record GetRecord( Item item )
        {
            var record = new InventoryDB_Record();
            record.id = item.id;
            record.name = IdToName( item.id );
            record.count = item.count;
            return record;
        }
    }
}
