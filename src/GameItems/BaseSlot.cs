/*
 * Displays one item in a UI slot: a sprite, a count label and a background whose colour marks the
 * selected slot. The item is kept as the single entry of the inherited items array. The
 * InitializeSlot overloads bring that array back to exactly one entry before writing to it.
 * ChangeActive moves the highlight between slots through a reference that the caller owns, and
 * SetEmpty hides the item's visuals. Subclasses supply SetActive.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameItems
{
    public abstract class BaseSlot : DB_Core, ISlot
    {
        public Image image;
        public Image backGround;
        public Text countText;
        public bool updateInventory;

        public Color activeColor;
        public Color inactiveColor;
        public bool isEmpty;
        public bool isInactive;

        public abstract void SetActive();

        protected BaseSlot() : base(new int[0])
        {
        }

        public virtual void OnlyIcon(bool state)
        {
            Debug.LogError("OnlyIcon");
        }

        /// <summary>
        /// Any array length other than one is replaced by a fresh single Item before the count is
        /// written. If the id is unchanged, the stored handlerId is kept; a new id resets it to 0.
        /// This overload never touches the image or the count text.
        /// </summary>
        public virtual void InitializeSlot(int id, int count)
        {
            if (items == null)
            {
                items = new Item[] { new Item { id = id, count = count } };
            }
            else
            {
                if (items.Length != 1)
                {
                    items = new Item[]
                    {
                        new Item()
                    };
                }

                items[0].count = count;

                if (items[0].id == id)
                {
                    return;
                }

                items[0].id = id;
                items[0].handlerId = 0;
            }
        }

        public void InitializeSlot(string name, int count)
        {
            InitializeSlot(DB_Core.NameToId(name), count);
        }

        /// <summary>
        /// The caller holds the current selection and passes it by ref, so this slot can give the
        /// old slot the inactive colour and put itself in its place. Calling this on the slot that
        /// is already active does nothing.
        /// </summary>
        public void ChangeActive(ref BaseSlot activeSlot)
        {
            if (activeSlot == this)
            {
                return;
            }

            if (activeSlot != null)
            {
                activeSlot.backGround.color = inactiveColor;
            }

            activeSlot = this;
            activeSlot.backGround.color = activeColor;
        }


        /// <summary>
        /// Unlike the two-argument overload, this one always overwrites handlerId and refreshes the
        /// count label. It reloads the sprite only when the id changes. On the first call, when
        /// items is null, no UI is updated.
        /// </summary>
        public virtual void InitializeSlot(int id, int count, int handlerId)
        {
            if (items == null)
            {
                items = new Item[] { new Item { id = id, count = count, handlerId = handlerId } };
            }
            else
            {
                if (items.Length != 1)
                {
                    items = new Item[]
                    {
                        new Item()
                    };
                }

                items[0].count = count;
                items[0].handlerId = handlerId;
                SetActiveCountText(true);
                countText.text = count.ToString();

                if (items[0].id == id)
                {
                    return;
                }

                items[0].id = id;
                image.sprite = GetItemSprite(items[0].id);
            }
        }

        public void Despawn()
        {
            SmartPool.Instance.Despawn(gameObject);
        }

        public void SetActiveCountText(bool state)
        {
            if (countText != null)
            {
                countText.gameObject.SetActive(state);
                countText.enabled = state;
            }
        }

        /// <summary>
        /// The first item's id is set to 0 whichever state is passed. The state only decides
        /// whether the count label shows and whether the image is white or transparent.
        /// </summary>
        public void SetEmpty(bool state)
        {
            if (items != null && items.Length > 0)
            {
                items[0].id = 0;
            }

            isEmpty = state;
            SetActiveCountText(!state);
            image.color = !state ? Color.white : Color.clear;
        }

        /// <summary>
        /// Needs a Button component on the same GameObject.
        /// </summary>
        public void SetInteractive(bool state)
        {
            GetComponent<Button>().interactable = state;
        }
    }
}
