/*
 * Shows the on or off sprite on an Image to match the passed Toggle's isOn state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSpriteSwap : MonoBehaviour
{
    [SerializeField]
    Image tergetGraphic;
    [SerializeField]
    Sprite on;
    [SerializeField]
    Sprite off;

    public void SetSprite(Toggle toggle)
    {
        tergetGraphic.sprite = toggle.isOn ? on : off;
    }
}
