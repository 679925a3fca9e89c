/*
 * Shows the save time stored in the slot's keys file, or an empty label when that slot has no
 * save. The label is refreshed each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Core.UI.Saves
{
    public class SaveSlot : MonoBehaviour
    {
        [SerializeField]
        int _saveID;
        [SerializeField]
        Text _dataView;
       void OnEnable()
       {
           UpdateSlotView();
       }
       public void UpdateSlotView()
       {
           var name = SaveController.IsSaveExist(_saveID) ?  SaveController.GetKey<string>("SaveTime", _saveID) : string.Empty;
           _dataView.text = name;
       } 
    }
}
