/*
 * Each frame, collects the interactable components on colliders that overlap a sphere the size of
 * spCollider. It spawns icons for sources that have just come into range and despawns icons for
 * sources that have left. It then moves the nearest icon to the front and tints every other icon
 * grayscale. The icons list is the shared state that Update rebuilds, sorts and tints. The Use
 * handler is subscribed to UserControl.onUse only while the component is enabled, and it runs a
 * timed coroutine on whichever icon is first.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using GameItems;



public class PickupTrigger : MonoBehaviour {
	public SphereCollider spCollider;

	public static event Action<Collider> pickupTriggerEnter;
	public static PickupTrigger instance;


	[SerializeField]
	private float interactRange = defaultRange;
	[SerializeField]
	private const float defaultRange = 2.5f;
	private static readonly Color normalColor = Color.white;
	/// <summary>
	/// Color.black divided by 3 only has a nonzero alpha, so the subtraction leaves gray with an
	/// alpha of about 0.67.
	/// </summary>
	private static readonly Color inactiveColor = Color.gray - Color.black / 3;
	private string _pickupObjectName = string.Empty;

	public float InteractRange {
		get { return interactRange; }
		// Keeps the field and the collider radius equal, because FindInteractables queries with
		// spCollider.radius.
		set { spCollider.radius = interactRange = value; }
	}

	public static event Action OnIconAdded = delegate { };

	[SerializeField]
	public List<IInteractable> icons = new List<IInteractable>();
	private List<IInteractable> interactables = new List<IInteractable>();

	private List<IInteractable> _oldInteractablesCache = new List<IInteractable>();
	private List<IInteractable> _interactables = new List<IInteractable>();

	/// <summary>
	/// Reused buffer for the non-allocating overlap query, so at most 20 colliders are examined
	/// each frame.
	/// </summary>
	private Collider[] _overlapCache = new Collider[20];

	[SerializeField]
	private Collider[] dirty;

	IEnumerator pickup;

	public void AddIcon(IInteractable pi)
	{
		icons.Add( pi );
		SetIconColor();
		
		pi.icon.GetComponent<Renderer>().material.SetFloat("_Value", 1.05f);
		OnIconAdded();
	}
	
	public void RemoveExtras()
	{
		icons.RemoveAll( x => x == null );
		icons.RemoveAll( x => !x.canInteract || (x.icon != null && !x.icon.activeInHierarchy) );
		icons.RemoveAll( x => !x.canInteract || (x.icon != null && !x.icon.activeInHierarchy) );
		SetIconColor();
	}

	public void RemoveIcon(IInteractable inter)
	{
		icons.Remove( inter );
		RemoveExtras();
	}

	private void Awake()
	{
		instance = this;
		if( !spCollider )
		{
			spCollider = GetComponent<SphereCollider>();
		}
	}

	private void OnEnable()
	{
		UserControl.onUse += this.Use;
	}

	private void OnDisable()
	{
		UserControl.onUse -= this.Use;
	}

	/// <summary>
	/// FindInteractables runs first so the button, sort and tint all see this frame's list. The use
	/// button shows only when the list is non-empty, and sorting before tinting keeps the nearest
	/// entry in color.
	/// </summary>
	private void Update()
	{
		FindInteractables();
		if (InterfaceController.Instance)
		{
			InterfaceController.Instance._playerControls.use.SetActive(icons.Count!=0);
		}
		IconsSort();
		SetIconColor();
	}
	
	private bool IsSourceInteractAble(IInteractable source)
	{
		// A source whose interactTime is exactly 0 never counts as interactable.
		return source != null && source.canInteract && !source.interactTime.Equals(0f);
	}

	private bool IsInInteractables(IInteractable source)
	{
		return interactables.Contains(source);
	}

	private void FindInteractables()
	{
		// Snapshots last frame's non-null entries so that arrivals and departures can be found
		// after interactables is rebuilt.
		_oldInteractablesCache.Clear();
		
		for(int i=0; i!=interactables.Count; i++)
		{
			if(interactables[i]!=null)
				_oldInteractablesCache.Add(interactables[i]);
		}
		int overlapNumbers = Physics.OverlapSphereNonAlloc(transform.position, spCollider.radius, _overlapCache, -1);
		interactables.Clear();
		
		for (int i = 0; i != overlapNumbers; i++)
		{
			// Checks both the components on the hit object and the nearest IInteractable up its
			// parent chain. The Contains checks keep a source that matches both ways from being
			// added twice.
			_overlapCache[i].transform.GetComponents(_interactables);

			for (int j = 0; j != _interactables.Count; j++)
			{
				if (IsSourceInteractAble(_interactables[j]) && !IsInInteractables(_interactables[j]))
				{
					interactables.Add(_interactables[j]);
				}
			}
			IInteractable rootSource = _overlapCache[i].GetComponentInParent<IInteractable>();

			if (IsSourceInteractAble(rootSource) && !IsInInteractables(rootSource))
			{
				interactables.Add(rootSource);
			}
		}
		for(int i = 0; i < _oldInteractablesCache.Count; i++)
		{
			if(!Contains(interactables, _oldInteractablesCache[i]))
			{
				if(_oldInteractablesCache[i] != null)
					_oldInteractablesCache[i].DespawnIcon();
			}
		}
		for(int i = 0; i < interactables.Count; i++)
		{
			if(!Contains(_oldInteractablesCache, interactables[i]))
			{
				interactables[i].SpawnIcon();
				if(OnIconAdded != null)
					OnIconAdded();
			}
		}
		// Once icons and interactables are the same list, IconsSort's swap reorders both. Anything
		// added to icons lasts only until the next frame clears and refills the list.
		icons = interactables;
	}
	
	/// <summary>
	/// Linear scan comparing with ==, which on an interface type compares references.
	/// </summary>
	private bool Contains(List<IInteractable> interactables, IInteractable source)
	{
		for(int i=0; i!=interactables.Count; i++)
		{
			if(interactables[i]==source)
				return true;
		}
		return false;
	}

	private void SetIconColor()
	{
		for (int i = 0; i < icons.Count; i++)
		{
			if (icons[i].icon == null) continue;

			// Only index 0 stays in color: with three icons, index 0 gets _UseGrayScale 0 and
			// indices 1 and 2 get 1.
			icons[i].render.material.SetFloat("_UseGrayScale", i == 0 ? 0 : 1);
			icons[i].render.material.SetFloat("_Value", 1.05f);
		}
	}
	
	
	/// <summary>
	/// Swaps only the nearest icon into index 0 and leaves the rest unsorted. For distances [4,
	/// 1.5, 3] the result is [1.5, 4, 3]. Entries without an icon are skipped.
	/// </summary>
	public void IconsSort()
	{
		if(icons.Count<2)
			return;
		float dist = System.Single.MaxValue;
		int indx = 0;
		for(int i=0; i!=icons.Count; i++)
		{
			if(!icons[i].icon)
				continue;
			float curDist = (spCollider.transform.position-icons[i].icon.transform.position).magnitude;
			if(curDist<dist)
			{
				indx = i;
				dist = curDist;
			}
		}
		if(indx==0)
			return;
		IInteractable tmp = icons[indx];
		icons[indx]=icons[0];
		icons[0]=tmp;
	}
	
	/// <summary>
	/// Refuses while an item is being placed. It prunes entries that can't interact or whose icon
	/// is inactive before checking for a target.
	/// </summary>
	private void Use()
	{
		if(PlacingItemSystem.Instance && PlacingItemSystem.Instance.placingItem!=null)
		{
			TipsController.instance.LocalizeAndSet( "Finish placing first." );
			return;
		}
		RemoveExtras();
		if(icons.Count == 0)
			return;
		// A new Use call starts another coroutine without stopping one that is already running.
		pickup = Pickup();
		StartCoroutine(pickup);
		RemoveExtras();
	}

	/// <summary>
	/// Each frame sets _Value to elapsed time divided by interactTime, so 0.5 s of a 2 s
	/// interaction gives 0.25. The loop aborts if the list empties or the front entry changes.
	/// _Value is then reset to 1.05, and source.Use runs only if the source is still first.
	/// </summary>
	private IEnumerator Pickup()
	{
		float time = 0f;
		IInteractable source = icons[0];
		Debug.Log(source.icon);
		Renderer icon = source.render;
		if(icons[0] as MonoBehaviour != null){
			_pickupObjectName=((MonoBehaviour)icons[0]).gameObject.name;
		}
		GoogleAnalyticsService.SendEvent("Interface","Collect Begin"+_pickupObjectName,"Collect", 1);
		while (time < source.interactTime)
		{
			if (icons.Count == 0 || icons[0] != source)
			{
				GoogleAnalyticsService.SendEvent("Interface","Collect Break"+_pickupObjectName,"Collect", 1);
				break;
			}
			time += Time.deltaTime;
			if (icon) icon.material.SetFloat("_Value", time / source.interactTime);
			yield return null;
		}

		if (icon) icon.material.SetFloat("_Value", 1.05f);
		if(icons.Count != 0)
		{
			if(icons[0] == source)
			{
				GoogleAnalyticsService.SendEvent("Interface","Collect Complete"+_pickupObjectName,"Collect", 1);
				source.Use();
			}
		}
	}

	private void SetRange(bool state)
	{
		InteractRange = state ? .01f : defaultRange;
	}

}
