using UnityEngine;


using UnityEngine.UI;

using System.Collections.Generic;

using GameItems;

using GameEvents;



public class ChestController : MonoBehaviour{

	[SerializeField]

	private Transform

		invRoot,

		chestRoot;



	[SerializeField] 

	private Slider countSlider; // слайдер для регулирования количества перемещаемых предметов



	private DB_Chest chestDB; // объект, хранящий базу предметов данного сундука



	private Item chosenItem;



	private ChestSlot slot; // слот, по которому был совершен клик



	private int tempCount;



	private GameObject tempSlot; // временный слот



    private void OnEnable()

    {

        EventManager.Instance.onItemMoved += handleEvent;

		EventManager.Instance.onChestOpen += handleChest; 

		EventManager.Instance.onSliderAccept += moveChosenItem; // событие подтверждения перемещения выбранного количества предметов (слайдер)

    }



    private void OnDisable()

    {

		EventManager.Instance.onItemMoved -= handleEvent;

		EventManager.Instance.onChestOpen -= handleChest;

		EventManager.Instance.onSliderAccept -= moveChosenItem;

    }



	/// <summary>

	/// Обработчик события открытия сундука.

	/// </summary>

	/// <param name="chest">игровой объект сундука.</param>

    void handleChest(GameObject chest)

    {

        if (chest != null)

		{

			chestDB = chest.GetComponent<DB_Chest>(); // получаем доступ к базе данных сундука

			OpenChest(); // открывем и обновляем информацию о сундуке

		}

		else

		{

			CloseChest(); // закрываем сундук и его окно

			chestDB = null;

		}

    }



	/// <summary>

	/// Обработчик события перемещения объекта

	/// </summary>

	/// <param name="go">Слот, по которому был совершен клик.</param>

	public virtual void handleEvent(GameObject go)

	{

		if(chestDB != null && chestDB.isOpen) // если сундук открыт

		{

			chooseCountToMove(go);

		}

	}



	/// <summary>

	/// Открытие сундука

	/// </summary>

	private void OpenChest()

	{

			InterfaceController.Instance.SetActivePanel(7);

			RefreshChestSlots();

	}



	/// <summary>

	/// Закрытие сундука

	/// </summary>

	private void CloseChest()

	{

		countSlider.gameObject.SetActive(false);

		InterfaceController.Instance.SetActivePanel(1);

	}



	/// <summary>

	/// Выбор количества предметов для перемещения

	/// </summary>

	/// <param name="chosenSlot">Слот, по которому был совершен клик</param>

	private void chooseCountToMove(GameObject chosenSlot)

	{

		chosenItem = new Item();



		slot = chosenSlot.GetComponent<ChestSlot>();

		countSlider.gameObject.SetActive(true); // включаем слайдер

		countSlider.maxValue = slot.items[0].count; // устанавливаем максимальное значение слайдера в количество предметов выбраного слота   



		// Записываем в объект перемещения информацию о выбранном предмете: id и количество

			chosenItem.count = slot.items[0].count;

			chosenItem.id = slot.items[0].id;

			chosenItem.handlerId = slot.items[0].handlerId;

	}



	/// <summary>

	/// Добавление либо удаление выбранных предметов

	/// </summary>

	public void moveChosenItem()

	{



			if (chosenItem.handlerId == 0)

			{

				AddItemToChest(chosenItem, ((int)countSlider.value));

			}

			else

			{

				RemoveItemFromChest(chosenItem, ((int)countSlider.value));

			}





			countSlider.gameObject.SetActive(false);

	}



	/// <summary>

	/// Добавление предмета в сундук.

	/// </summary>

	/// <param name="itemToAdd">Object to add.</param>

	public void AddItemToChest(Item itemToAdd,int incrCount = 0)

	{

		var items = chestDB.itemsListChest;

        if (chestDB.capacity > items.ToArray().Length || items.Exists(x => x.id == itemToAdd.id)) // проверяем, не заполнен ли сундук и подходит ли он для предмета

		{

			tempCount = itemToAdd.count;



			if (!chestDB.itemsListChest.Exists(element => element.id == itemToAdd.id))

			{

				itemToAdd.handlerId = chestDB.chestId; // записываем владельца равным id сундука

				chestDB.itemsListChest.Add(itemToAdd);

				chestDB.itemsListChest[chestDB.itemsListChest.Count-1].count = 0;

				itemToAdd.handlerId = 0; // записываем владельца равным id инвентаря

			}



			foreach (var chestItem in chestDB.itemsListChest)

			{

				if (chestItem.id == itemToAdd.id)

				{

					InventoryDB.inventoryDB.AddItemToChest(itemToAdd.id, incrCount, chestDB.chestId);

					InventoryDB.inventoryDB.AddItem(itemToAdd.id, -incrCount, true);

						if (tempCount == incrCount)											// если выбранный слот заполнен, то создаем новый, в противном случае обновляем существующий

						{

							chestItem.count += incrCount;

							refreshCurrentSlot(itemToAdd, tempCount - incrCount, chestItem.count, true);

						}

						else

						{

							chestItem.count += incrCount;

							refreshCurrentSlot(itemToAdd, tempCount-incrCount, chestItem.count);

						}

				}

			}

		}

		else

		{

			TipsController.instance.SetTip("Chest is Full");

		}

	}

	/// <summary>

	/// Удаление предмета из сундука.

	/// </summary>

	/// <param name="itemToRemove">Item to remove.</param>

	public void RemoveItemFromChest(Item itemToRemove,int decCount = 0)

	{

		int invCount = 0; // кол-во предмета в ячейке инвентаря

		List<ChestSlot> slots = new List<ChestSlot>(invRoot.GetComponentsInChildren<ChestSlot>());

		

		foreach (var slot in slots)

		{

			if (slot.items[0].id == itemToRemove.id) // поиск слота в инвентаре для этого объекта

			{

				invCount = slot.items[0].count;

			}

		}

		foreach (var chestItem in chestDB.itemsListChest)

		{

			if (chestItem.id == itemToRemove.id) // отсеивание нужных записей в базе данных

			{

				if (chestItem.count > decCount)

				{

					chestItem.count -= decCount;

					invCount += decCount;

					refreshCurrentSlot(itemToRemove, invCount, chestItem.count);

				}

				else

				{

					invCount += chestItem.count;

					refreshCurrentSlot(itemToRemove, invCount, 0, true);

					chestDB.itemsListChest.Remove(chestItem);

					break;

				}

			}

		}

		InventoryDB.inventoryDB.AddItem(itemToRemove.id, decCount, true);

		InventoryDB.inventoryDB.AddItemToChest(itemToRemove.id, -decCount, chestDB.chestId);

	}



	/// <summary>

	/// Создание графического изображения предметов для сундука и инвентаря игрока.

	/// </summary>

	private void RefreshChestSlots()

	{

		InventoryDB.instance.CreatingSlots<ChestSlot> (InventoryDB.inventoryDB, "InventoryDB_Record", InventoryDB.instance.prefabChestInventory, invRoot, 0);

		InventoryDB.instance.CreatingSlotsChest<ChestSlot>(InventoryDB.inventoryDB, "ChestDB_Record", InventoryDB.instance.prefabChestInventory, chestRoot, 0, chestDB.chestId);

	}



	public void CreatingInventorySlotsChest(int itemTypeFilter)

  {

	  InventoryDB.instance.CreatingSlots<ChestSlot>(InventoryDB.inventoryDB, "InventoryDB_Record", InventoryDB.instance.prefabChestInventory, invRoot, itemTypeFilter);

  }



	private void refreshCurrentSlot(Item itemToRefresh, int invCount,int chestCount, bool fullStack = false)

	{

		EventManager.Instance.OnChestRefresh(chestDB); // активируем событие обновления базы данных сундука

		if (itemToRefresh.handlerId == 0)

		{

			if (fullStack)

			{

				slot.Despawn();

				RefreshChestSlot(itemToRefresh,chestCount,chestRoot,chestDB.chestId);

			}

			else

			{

				slot.InitializeSlot (itemToRefresh.id, invCount);

				RefreshChestSlot (itemToRefresh,chestCount,chestRoot,chestDB.chestId);

			}



		}

		else

		{

			RefreshChestSlot (itemToRefresh,invCount,invRoot,0);

				if (fullStack)

				{

					slot.Despawn ();

				}

				else

				{



				RefreshChestSlot (itemToRefresh,chestCount,chestRoot,chestDB.chestId);

				}



		}



		chosenItem = null;

		tempSlot = null;

	}



	private void RefreshChestSlot(Item itemToRefresh,int count,Transform parent,int handlerId)

	{

		bool hasSpawned = false;

		var slots = parent.GetComponentsInChildren<ChestSlot>();

		foreach (var s in slots)

		{

			if (s.items[0].id == itemToRefresh.id)

			{

				s.GetComponent<ChestSlot>().InitializeSlot (itemToRefresh.id, count, handlerId);

				hasSpawned = true;

				break;

			}

		}



		if (!hasSpawned)

		{

			tempSlot = SmartPool.Instance.Spawn(InventoryDB.instance.prefabChestInventory,parent,Vector3.one);

			tempSlot.GetComponent<ChestSlot>().InitializeSlot (itemToRefresh.id, count, handlerId);

		}

	}



	public void sliderAcceptButton()

	{

		EventManager.Instance.OnSliderAccept();

	}

}
