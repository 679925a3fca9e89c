/*
 * Checks the Google Play connection. On start it asks the manager for the device's Google accounts
 * and shows them in a native dialog once they load. It then subscribes to the connection result
 * and starts connecting. Every frame the connection flag and state are drawn on screen and logged.
 */
using UnityEngine;
using System.Collections.Generic;
using SA.Common.Pattern;
using SA.Common.Models;

public class GPTest : MonoBehaviour {

	void Start () {
		RetrieveAccounts();


		// The handler is attached before Connect is called, so a result raised during or after the
		// call still reaches it.
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		Singleton<GooglePlayConnection>.Instance.Connect();


	}

	private void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
		if(result.IsSuccess) {
			Debug.Log("Connected!");
		} else {
			Debug.Log("Cnnection failed with code: " + result.code.ToString());
		}
	}


	void OnGUI() {
		GUI.Label(new Rect(0f, 0f, 150f, 100f), "Is services connected:" + Singleton<GooglePlayConnection>.Instance.IsConnected.ToString() + " connection state:" + GooglePlayConnection.State.ToString());
	}

	void Update () {
		Debug.Log("Is services connected:" + Singleton<GooglePlayConnection>.Instance.IsConnected.ToString() + " connection state:" + GooglePlayConnection.State.ToString());
	}

	void RetrieveAccounts() {
		GooglePlayManager.ActionAvailableDeviceAccountsLoaded += ActionAvaliableDeviceAccountsLoaded;
		Singleton<GooglePlayManager>.Instance.RetrieveDeviceGoogleAccounts();
	}

	void ActionAvaliableDeviceAccountsLoaded(List<string> accounts) {

		string message = "Device contains following google accounts:\n";
		// The message is built from the manager's stored account list, not from the accounts
		// argument.
		foreach(string account in  Singleton<GooglePlayManager>.Instance.deviceGoogleAccountList) {
			message += account + "\n";
		}
		AndroidMessage.Create("Accounts Loaded", message);
	}
}
