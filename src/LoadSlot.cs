using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Slot of a saved game in the loading menu
/// </summary>
public class LoadSlot : MonoBehaviour {
	/// <summary>
	/// id of the save shown by this slot
	/// </summary>
	[SerializeField]
	private int saveID;
	/// <summary>
	/// text for the time of saving
	/// </summary>
	[SerializeField]
	private Text dataText;

	/// <summary>
	/// Show slot only if its save exists
	/// </summary>
	void OnEnable(){
		Debug.Log (SaveController.GetPath () + " OnEnable" + saveID);
		if (SaveController.IsSaveExist (saveID)) {
			Debug.Log (SaveController.GetPath () + "SaveSlot" + saveID);
			gameObject.SetActive (true);
			dataText.text = SaveController.GetKey<string> ("SaveTime", saveID);
		} else {
			gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Load the game from this slot
	/// </summary>
	public void Loading(){
		GoogleAnalyticsService.SendScreen ("Loading Saved Game");
		SaveController.GlobalSaveId = saveID;
		MySingleton.isNewGame = false;
		LevelLoader.LoadLevel ("GameScene", false);
	}

	/// <summary>
	/// Delete the save of this slot (after confirmation)
	/// </summary>
	public void Delete(){
		StartCoroutine (Del ());
	}

	public void AddSlotIDToText(Text textConponent){
		textConponent.text = textConponent.text + " " + saveID;
	}

	IEnumerator Del(){
		while (!ErrorDialog.Instance) {
			yield return null;
		}
		ErrorDialog.Instance.SetError ("Are you sure, you want to delete this save?", delegate {
			SaveController.DeleteSave (saveID);
			gameObject.SetActive (false);
			ErrorDialog.Instance.SetActive (false);
		}, delegate {
			ErrorDialog.Instance.SetActive (false);
		});
	}
}
