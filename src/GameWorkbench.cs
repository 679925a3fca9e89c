/*
 * A placed crafting station described by workbench type and level pairs. When used, it opens the
 * crafting panel on its items tab, with slots built from these states.
 */
using UnityEngine;
using GameItems;
using System.Linq;
using GameEvents;
using UI;
using JetBrains.Annotations;

[System.Serializable]
public class WorkbenchState {

	[SerializeField]
	private int _level;

	[SerializeField]
	private GameItems.Workbench _type;

	public WorkbenchState(int level, Workbench wbType)
	{
		_level = level;
		_type = wbType;
	}

	public int Level
	{
		get { return _level;}
		set { _level = value; }
	}

	public Workbench Type
	{
		get { return _type; }
		set { _type = value; }
	}
}

public class GameWorkbench : InteractableBase {

	[SerializeField]
	private WorkbenchState[] _wbStates;

	public WorkbenchState[] WbStates {
		get {
			return _wbStates;
		}
		set {
			_wbStates = value;
		}
	}
	public override float interactTime
	{
		get
		{
			return 1;
		}
	}
	/// <summary>
	/// Both operands are evaluated with &amp;. The result is true only when the object is active
	/// and the placing system's current item equals this object's PlacingItemSystem component.
	/// </summary>
	public override bool canInteract
	{
		get
		{
			return gameObject.activeInHierarchy 
				& PlacingItemSystem.Instance.placingItem == gameObject.GetComponent<PlacingItemSystem>();
		}
	}

	public override GameObject icon { get; set; }

	public override string path
	{
		get { return IconPath.PickUpIcon.ToString(); }
	}

	public override void Use()
	{
		// Rebuilds the craft slots from this bench's states before the panel is shown.
		CraftManager.instance.CreatSlots(0, WbStates.ToList(), true);
		InterfaceController.Instance.SetActivePanel(panelMenuType.craft);
		InterfaceController.Instance.SetActiveTab(panelCraftType.craftItems);
	}
}
