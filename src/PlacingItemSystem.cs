/*
 * Carries a spawned item along the camera's view every frame until the player accepts or cancels
 * the placement. TurnOn stores placingItem and _placeData and restarts the Placing coroutine.
 * TurnOff stops the coroutine, despawns the item and by default returns its item to inventory.
 * AcceptPlaceItem runs the height, collision, combine and tag checks, then commits the item and
 * either spawns another copy from inventory or ends placement. CheckCombines writes rootPlaceItem,
 * hitedMatrixId and deltaMatrix, and AcceptPlaceItem passes whatever its latest run left there on
 * to MatrixManager.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class PlacingItemSystem : MonoBehaviour {

	public static PlacingItemSystem Instance;
	/// <summary>
	/// Reach of every camera ray in this class.
	/// </summary>
	const float MaxLegth = 15f;

	public bool isDebug = false;

	public UnityEngine.UI.Image itemIcon;
	public UnityEngine.UI.Text itemText;

	public bool isCombinable = false;
	public bool combined = false;
	
	public GameObject placingItem;
	
	GameItems.PlaceItem _placeData;

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Ends any current placement first, which returns that item to inventory. It then takes one of
	/// ID and starts placing a pooled instance spawned at the origin.
	/// </summary>
	public void Place(int ID)
	{
		TurnOff();
		InventoryDB.inventoryDB.RemoveItem(ID,1);
		TurnOn(SmartPool.Instance.Spawn(ID, Vector3.zero, Quaternion.identity));
	}

	bool CheckCombines()
	{
		// Reset first so that a miss leaves 0, null and a zero delta.
		hitedMatrixId = 0;

		rootPlaceItem = null;
		deltaMatrix = Vector2.zero;
		// Takes the first hit that carries a PlaceItem whose placingID, named through the
		// CombinedPoints enum, appears in combineBuildName. Since RaycastAll does not promise an
		// order, this is the first in the array, not the nearest.
		foreach( var hit in Physics.RaycastAll( Camera.main.transform.position, Camera.main.transform.forward, MaxLegth ) )
		{
			var pi = hit.collider.GetComponent<GameItems.PlaceItem>();
			if( ! pi )
			{
				pi = hit.collider.GetComponentInParent<GameItems.PlaceItem>();
				if( ! pi )
					continue;
			}
			if( ! _placeData.combineBuildName.Exists( x => x.ToString() == System.Enum.GetName(typeof(GameItems.CombinedPoints), pi.placingID) ) )
				continue;

			placingItem.transform.position = pi.transform.position;
			placingItem.transform.rotation = pi.transform.rotation * Quaternion.Euler( pi.deltaRotation );
			deltaMatrix = pi.pointDelta;

			// matrixId comes from the first PlaceItem found under the hit object's root, which can
			// differ from pi.
			rootPlaceItem = hit.transform.root.GetComponentInChildren<GameItems.PlaceItem>();
			hitedMatrixId = rootPlaceItem.matrixId;

			return true;
			
		}
		return false;
	}
	
	bool CheckCollisions(Vector3 objectSize)
	{
		// The downward ray starts 1.2 × (ItemPosition.y + half the height) above the item and has
		// length objectSize.y. For ItemPosition.y 0 and height 2, it starts 1.2 above and ends 0.8
		// below the pivot. It reports a collision when another PlaceItem of the same buildingType
		// is hit.
		Ray r = new Ray( placingItem.transform.position + 1.2f * Vector3.up * (_placeData.ItemPosition.y + objectSize.y / 2), Vector3.down);
		Debug.DrawRay( r.origin, r.direction, Color.red, 5f );

		return Physics.RaycastAll( placingItem.transform.position + 1.2f * Vector3.up * (_placeData.ItemPosition.y + objectSize.y / 2), Vector3.down, objectSize.y )
			.Where( rhit => rhit.transform != placingItem.transform )
			.Select( rhit => rhit.transform.GetComponent<GameItems.PlaceItem>() )
			.Any( plItem => plItem && plItem.buildingType == _placeData.buildingType );
	}
	
	IEnumerator Placing(GameItems.PlaceItem placeData)
	{
		Vector3 size = placeData.ItemSize;
		Transform playerTr = PlayerStats.instance.transform;
		while(placingItem != null)
		{
			var hits = Physics.RaycastAll( Camera.main.transform.position, Camera.main.transform.forward, MaxLegth );

			// A successful snap has already set the position and rotation, so nothing else moves
			// the item this frame.
			if( CheckCombines() )
			{
			}
			else
			{
				// Only the nearest camera hit is used, because of the break at the end.
				foreach( var hit in hits.OrderBy( h => h.distance ) )
				{
					float height = float.NegativeInfinity;
					RaycastHit highestHit = new RaycastHit();
				
					// Drops either a ray or a box of the item's size from 3 units above the camera
					// hit, over 10 units and ignoring triggers. The item is placed on the highest
					// surface found.
					RaycastHit[] boxHits = placeData.normalize
						? Physics.RaycastAll( hit.point + 3 * Vector3.up, Vector3.down, 10, -1, QueryTriggerInteraction.Ignore )
						: Physics.BoxCastAll( hit.point + 3 * Vector3.up, size * 0.5f, Vector3.down, placeData.transform.rotation, 10, -1, QueryTriggerInteraction.Ignore );

					
					foreach( var boxHit in boxHits )
					{
						// The item's own collider and the player's controller must not count as
						// ground.
						if (boxHit.collider == placeData.ItemCollider ||
						    boxHit.collider == GALMEZA.Patterns.Singleton<PlayerAnimator>.Instance.charMain.charContr)
						    continue;

						// highestHit follows the hit that raised height, so its normal is the one
						// used for normalize.
						if( boxHit.point.y > height )
							highestHit = boxHit;

						height = boxHit.point.y > height ? boxHit.point.y : height;
					}

					placingItem.transform.position = new Vector3( hit.point.x, height, hit.point.z );
				
					if( placeData.normalize )
					{
						// Tilts the item to the surface normal and then applies the player's
						// rotation on top.
						placingItem.transform.up = highestHit.normal;
						placingItem.transform.rotation *= playerTr.rotation;
					}
					else
					{
						placingItem.transform.rotation = playerTr.rotation;
					}

					break;
				}
				// Called here only for its effect of moving the item onto a layer-10 or crossTag
				// surface.
				CheckWrongTag();

				// When the camera hits nothing within 15 units, the item is dropped from 100 units
				// above a point 10 ahead of the player.
				if( hits.Length == 0 )
				{
					RaycastHit hit;
					Physics.Raycast( playerTr.position + playerTr.forward * 10 + Vector3.up * 100, -Vector3.up, out hit, 1000, -1, QueryTriggerInteraction.Ignore);
				
					placingItem.transform.position = hit.point;
				}
			}
			// Called for its material swap, which previews whether the height check would pass.
			IsHightDifference();


			yield return null;
		}
	}
	
	bool CheckRayHits()
	{

		return Physics.RaycastAll( Camera.main.transform.position, Camera.main.transform.forward, MaxLegth, -1, QueryTriggerInteraction.Ignore ).Length > 0;

	}
	
	/// <summary>
	/// Returns false when crossTags is empty. Otherwise it returns true, meaning a wrong spot, when
	/// no hit is on layer 10 or has a crossTag. It also returns true when the last Terrain hit is
	/// above the item: terrain at y 5 with the item at y 4 gives true.
	/// </summary>
	bool CheckWrongTag()
	{
		if( _placeData.crossTags.Length==0)
			return false;
		Vector3 terrainPoint = Vector3.zero;
		bool checkSucess = false;
		foreach( var hit in Physics.RaycastAll( Camera.main.transform.position, Camera.main.transform.forward, MaxLegth ) )
		{
			if( hit.transform.tag=="Terrain" )
			{
				terrainPoint = hit.point;
			}
			if( hit.transform.gameObject.layer==10 || _placeData.crossTags.Contains( hit.transform.tag ) )
			{
				// Place is here
				checkSucess = true;

				placingItem.transform.position = hit.point;
				placingItem.transform.rotation = PlayerStats.instance.transform.rotation;
			}
		}
		
		if( ! checkSucess )
			return true;
		return terrainPoint.y>placingItem.transform.position.y;
	}

	/// <summary>
	/// Casts from position + rayOffSet along the item's down axis for maxHeightDif. Any hit other
	/// than the item itself gives the good material and false, and no hit gives the bad material
	/// and true.
	/// </summary>
	bool IsHightDifference()
	{
		if(!_placeData.isCheckDif)
			return false;
		Vector3 startRayPoint = placingItem.transform.position + _placeData.rayOffSet;

		if(meshRend)
		{
			meshRend.material = goodColor;
		}
		if( Physics.RaycastAll( startRayPoint, -placingItem.transform.up, _placeData.maxHeightDif).Any( minHit => minHit.transform != placingItem.transform ) )
			return false;
		if(meshRend)
		{
			meshRend.material = badColor;
		}
		return true;
	}

	/// <summary>
	/// Stops any earlier coroutine so only one Placing loop drives placingItem. When isCheckDif is
	/// set, badColor is a copy of the item's current material that uses badShader.
	/// </summary>
	public void TurnOn(GameObject item)
	{
		placingItem = item;
		_placeData = item.GetComponent<GameItems.PlaceItem>();
		_placeData.Unplace();
		combined = false;

		InterfaceController.Instance.LockAttack(true);

		InterfaceController.Instance.SetActivePanel( 1 );
		if(_placeData.isCheckDif)
		{
			meshRend = placingItem.GetComponent<MeshRenderer>();
			if(meshRend !=null)
			{
				goodColor = meshRend.material;
				badColor = new Material(goodColor);
				badColor.shader = badShader;
			}
		}

		if( _placing != null )
			StopCoroutine( _placing );
		_placing = Placing(_placeData);
		StartCoroutine( _placing );
	}

	/// <summary>
	/// A null _placing means nothing is active, so a repeated call does nothing. With add true,
	/// items[0].count of items[0].id goes back to inventory.
	/// </summary>
	public void TurnOff( bool add = true )
	{
		if( _placing == null )
			return;

		InterfaceController.Instance.LockAttack(false);

		StopCoroutine( _placing );
		_placing = null;
		if(placingItem != null)
			SmartPool.Instance.Despawn( placingItem.gameObject );
		if(add)
		{
			InventoryDB.inventoryDB.AddItem(_placeData.items[0].id, _placeData.items[0].count, true);
		}
		placingItem = null;
	}

	/// <summary>
	/// Checks run in this order, and the first failure returns with placement still active.
	/// </summary>
	public void AcceptPlaceItem()
	{
		if(_placeData.isCheckDif && IsHightDifference())
		{
			TipsController.instance.LocalizeAndSet( "Can't place here." );
			Debug.Log("IsHightDifference Too Much");
			return;
		}
		if(_placeData.isCheckCollisions && CheckCollisions(_placeData.ItemSize))
		{
			TipsController.instance.LocalizeAndSet( "Can't place here." );
			Debug.Log("CheckCollisions ");
			return;
		}
		if( _placeData.requierCombine && ! CheckCombines() )
		{
			ErrorDialog.Instance.SetError( ErrorDialog.ErrorType.CantPlace );
			return;
		}
		if(_placeData.crossTags.Length>0 && CheckWrongTag())
		{
			TipsController.instance.LocalizeAndSet( "Can't place here." );
			Debug.Log("CheckTag ");
			return;
		}

		_placeData.Place( false );
		GameEvents.EventManager.Instance.RaiseOnItemPlaced( _placeData.items[0].id );

		DevToDev.CustomEventParams p = new DevToDev.CustomEventParams();
		p.AddParam( "element", _placeData.items[0].id );
		p.AddParam( "level", PlayerStats.CurrentLevel );
		DevToDev.Analytics.CustomEvent( "Start of house building", p );

		if(_placeData.isMatrixPart)
		{
			Debug.LogWarning("DELTA_" + deltaMatrix);
			MatrixManager.instance.NewElement( rootPlaceItem, _placeData, hitedMatrixId, deltaMatrix );

		}
		else
		{
			SaveController.instance.objects.Add(placingItem);
		}
		SoundSystem.instance.PlayOneshot( SoundSystem.instance.placeSound, 1 );
		int lastCount = InventoryDB.inventoryDB.GetRecord(_placeData.items[0].id).count;
		// With no copies left, placingItem is cleared before TurnOff so the placed object is not
		// despawned and nothing is returned to inventory.
		if(lastCount <1 )
		{
			placingItem = null;
			TurnOff( false );
		}
		else
		{
			// Otherwise one more copy is taken and placement restarts on a fresh instance loaded
			// from Resources under "Items/" plus the item name.
			InventoryDB.inventoryDB.RemoveItem(_placeData.items[0].id,1);
			TurnOn( placingItem = SmartPool.Instance.Spawn( Resources.Load( "Items/" + GameItems.DB_Core.IdToName( _placeData.items[0].id ) ) as GameObject ) );
			_placeData = placingItem.GetComponent<GameItems.PlaceItem>();
		}
	}

	public void CancelPlaceItem()
	{
		TurnOff();
	}

	/// <summary>
	/// Rotates about X by the euler x angle in degrees. At 90°, (0, 1, 0) becomes (0, 0, −1).
	/// </summary>
	private static Vector3 RotateVector3_X(Vector3 vector, Quaternion rotation)
	{
		Vector3 res = Vector3.one;
		res.x = vector.x;
		res.y = vector.y * Mathf.Cos(rotation.eulerAngles.x * Mathf.PI / 180) + vector.z * Mathf.Sin(rotation.eulerAngles.x * Mathf.PI / 180);
		res.z = -vector.y * Mathf.Sin(rotation.eulerAngles.x * Mathf.PI / 180) + vector.z * Mathf.Cos(rotation.eulerAngles.x * Mathf.PI / 180);
		return res;
	}

	/// <summary>
	/// Non-null only while a Placing coroutine is running.
	/// </summary>
	System.Collections.IEnumerator _placing;
	MeshRenderer meshRend;
	Material goodColor;
	Material badColor;
	public Shader badShader;

	int	hitedMatrixId = 0;

	GameItems.PlaceItem rootPlaceItem;
	Vector2 deltaMatrix;
}
