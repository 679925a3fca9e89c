/*
 * Sets the Animator bool named by fieldName to the value passed in.
 */
using UnityEngine;

public class AnimatorControllerScript : MonoBehaviour
{

    [SerializeField] private Animator anim;

    [SerializeField] private string fieldName;

    public void SetValue(bool value) {
        anim.SetBool(fieldName, value);
    }
}
