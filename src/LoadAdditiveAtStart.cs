using UnityEngine;

/// <summary>
/// for load additive scenes from prefabs for optimization of loading process
/// </summary>
public class LoadAdditiveAtStart : MonoBehaviour {
	[SerializeField]
	/// <summary>
	/// scene name
	/// </summary>
	string Name;
	void Start(){
		//additive scene load
		Application.LoadLevelAdditive (Name);
	}
}
