using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Component for handling description of items / buildings / e.t.c
/// </summary>
public class ItemDescription : MonoBehaviour {
	/// <summary>
	/// Monohehivour Singleton
	/// </summary>
	public static ItemDescription instance;
	/// <summary>
	/// the place where the description is located
	/// </summary>
	[SerializeField]
	private GameObject panel;
	/// <summary>
	/// image of thing, which desription is shown now
	/// </summary>
	[SerializeField]
	private Image item;
	/// <summary>
	/// description title
	/// </summary>
	[SerializeField]
	private Text name;
	/// <summary>
	/// description body (main info)
	/// </summary>
	[SerializeField]
	private Text description;
	/// <summary>
	/// All of items's description
	/// </summary>
	private Dictionary<int,string> descriptions = new Dictionary<int, string>(){
		{76,"Часть транспортного портала! Собери портал и отсылай ресурсы домой за вознаграждение"},
		{24,"Конечно можно пить, но лучше вскипятить!"}
	};
	/// <summary>
	/// To run methods, connected with desciption closing
	/// </summary>
	public static event System.Action onDesctiprionClose;
	public static ItemDescription Instance{
		get
		{
			if (instance == null) {
				instance = FindObjectOfType<ItemDescription> ();
			}
			return instance;
		}
	}
	/// <summary>
	/// Close descriplion (mwhen we go out)
	/// </summary>
	public void CloseDescription(){
		if (onDesctiprionClose != null) {
			onDesctiprionClose ();
		}
		panel.SetActive (false);
	}
	/// <summary>
	/// Set description for given item
	/// </summary>
	/// <param name="id">item ID</param>
	public void SetDescription(int id){
		string descriptionKey;
		if (descriptions.TryGetValue(id,out descriptionKey)) {
			panel.SetActive (true);
			item.sprite = GameItems.DB_Core.GetItemSprite (id);
			name.text = Localization.GetItemName (GameItems.DB_Core.IdToName (id));
			description.text = Localization.GetDescriptionLane(descriptionKey);
        }
    }
	public static void SetDescriptionm(int id){
		Instance.SetDescription (id);
	}
	/// <summary>
	/// Handling insance
	/// </summary>
	void Awake(){
		instance = this;
	}
}
