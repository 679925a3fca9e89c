/*
 * Shows the signed-in Google Play player's icon: the sprite is cleared while disconnected and
 * rebuilt once connected, and the panel shows only when a sprite exists.
 */
using UnityEngine;
using SA.Common.Pattern;
using UnityEngine.UI;
using SA_UnityExtensions = SA.Common.Util.Helpers;
public class GPConnectionIndicator : MonoBehaviour {

	public Image icon;
	public GameObject iconPanel;
	int i;




	// Update is called once per frame
	void Update () {
		if(!icon) {
			return;
		}

		if(!iconPanel) {
			return;
		}


		if(GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED) {
			icon.sprite = null;
		}

		if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
			if(icon.sprite == null) {
                // Icons with a height of 1 are not converted, leaving the panel hidden.
                if (Singleton<GooglePlayManager>.Instance.player.icon && Singleton<GooglePlayManager>.Instance.player.icon.height != 1) {
					icon.sprite = Singleton<GooglePlayManager>.Instance.player.icon.ToSprite();
				}
			}
			iconPanel.SetActive(icon.sprite != null);
		}
    }
}
