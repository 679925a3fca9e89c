/*
 * Shows one item in a UI slot: the image gets the sprite that DB_Core gives for the id, and the
 * count is written as text.
 */
using GameItems;
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.Reusable
{
    /// <summary>
    /// An item icon with its count.
    /// </summary>
    public class IconRoot : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _count;

        public void SetItemById(int id, int count)
        {
            _icon.sprite = DB_Core.GetItemSprite(id);
            _count.text = count.ToString();
        }
    }
}
