/*
 * Editor helper that runs in edit mode. Ticking getInteractable in the inspector collects this
 * object's IInteractable components and logs each one; the flag is cleared first, so each tick
 * runs the collection once.
 */
using GameItems;
using UnityEngine;

[ExecuteInEditMode]
public class GetInteractable : MonoBehaviour
{
    [SerializeField] private IInteractable[] inter;

    [SerializeField] private bool getInteractable;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update() {
        if (getInteractable)
        {
            getInteractable = false;
            GetInter();
        }
    }

    void GetInter()
    {
        inter = GetComponents<IInteractable>();
        foreach (var interactable in inter) {
            Debug.Log(interactable);
        }
    }
}
