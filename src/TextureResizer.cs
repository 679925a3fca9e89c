/*
 * When resize is ticked, each texture's width and height are rounded up to a multiple of four, for
 * example 130 becomes 132.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TextureResizer : MonoBehaviour {

	public Texture2D[] textures;
	public bool resize = false;
	
	// Update is called once per frame
	void Update () {
		if (resize) {
			resize = !resize;
			Resize();
		}
	}

	void Resize() {
		for(int i = 0; i < textures.Length; i++) {
			textures[i].Resize(textures[i].width + (4 - textures[i].width%4)%4, textures[i].height + (4 - textures[i].height%4)%4, TextureFormat.ETC2_RGBA8, false);
		}
	}
}
