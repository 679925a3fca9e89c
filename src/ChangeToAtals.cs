/*
 * Runs in the editor, where its two flags act as one-shot buttons that clear themselves. GetImages
 * loads every sprite under a Resources path and collects all child Images. SetNew gives each child
 * Image that already has a sprite the loaded sprite with the same name. Images with no sprite are
 * skipped, and when names repeat the last match wins.
 */
using UnityEngine;
using UnityEngine.UI;
[ExecuteInEditMode]
public class ChangeToAtals : MonoBehaviour {
    [SerializeField]
    Sprite[] sprites;
    [SerializeField]
    Image[] images;
    [SerializeField]
    bool GetImages;
    [SerializeField]
    bool SetNew;

    void Update () {
        if (GetImages)
        {
            GetImages = false;
            sprites = Resources.LoadAll<Sprite>("12312312312");
            images = GetComponentsInChildren<Image>();
        }
        if (SetNew)
        {
            SetNew = false;
            foreach (var image in images)
            {
                foreach (var sprite in sprites)
                {
                    if(image.sprite != null)
                    if (sprite.name == image.sprite.name)
                    {
                        image.sprite = sprite;
                    }
                }
            }
        }
    }
}
