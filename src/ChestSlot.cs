/*
 * UI slot that shows one item stack for the chest window or the inventory. The two-argument
 * InitializeSlot sets the sprite and count text and marks the slot as filled. The three-argument
 * overload also keeps a single Item record holding id, count and owner. Use raises OnItemMoved,
 * which ChestController handles by reading that record.
 */
using UnityEngine;

using UnityEngine.UI;


using GameItems;

using GameEvents;



public class ChestSlot : BaseSlot 

{



	/// <summary>
	/// Shared by every ChestSlot and passed by reference to ChangeActive.
	/// </summary>
	public static BaseSlot lastInventory;



	public override void InitializeSlot (int id, int count)

	{

		base.InitializeSlot (id, count);

		image.sprite = DB_Core.GetItemSprite(id);

		this.isEmpty = false;

		SetActiveCountText (true);



		if (countText != null)

		{

			countText.text = count.ToString ();

		}



		image.color = Color.white;

		image.sprite = DB_Core.GetItemSprite (id);

	}



	/// <summary>

	/// Инициализация слота сундука

	/// </summary>

	/// <param name="id">id предмета.</param>

	/// <param name="count">Кол-во предмета.</param>

	/// <param name="handlerId">id владельца (сундук или инвентарь).</param>

	public virtual void InitializeSlot(int id,int count,int handlerId)

	{

				// Calls BaseSlot's version, not this class's override, so the sprite and text
				// lines above are not run here.
				base.InitializeSlot(id,count);



		//записываем инфу в базу данных слота

		if (items == null)

		{

			items = new Item[]{new Item()};

			items [0].id = id;

			items [0].count = count;

			items [0].handlerId = handlerId;

		}

		else

		{

			// The record array is kept at exactly one element.
			if(items.Length != 1)

				items = new Item[]{new Item()};

			items [0].count = count;

			items [0].handlerId = handlerId;



			SetActiveCountText (true);

			countText.text = count.ToString ();



			image.sprite = DB_Core.GetItemSprite (items [0].id);



			if (items [0].id == id)

			{

				return;

			}

			else

				items [0].id = id;

		}



	}



	public override void SetActive () 

	{

		// Empty slots cannot become the active slot.
		if (isEmpty)

			return;



		backGround.color = activeColor;



		ChangeActive (ref lastInventory);

	}



	public override void Use () 

	{

		// ChestController reads handlerId 0 as an inventory item to add to the chest, and any
		// other value as a chest item to take out.
		if (items [0].handlerId == 0)

		{

			EventManager.Instance.OnItemMoved (this.gameObject);

		}

		else

		{

			EventManager.Instance.OnItemMoved (this.gameObject);

		}

	}

}
