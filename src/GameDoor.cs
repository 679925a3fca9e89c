/*
 * An interactable door. Each Use flips isOpen and plays a random clip from closeOpenClips. It then
 * sets the collider's trigger flag and the animator's isOpen parameter from the new state.
 */
using System;
using UnityEngine;
using GameItems;

public class GameDoor : InteractableBase
{
    public override GameObject icon { get; set; }

    public override string path
    {
        get
        {
            return IconPath.PickUpIcon.ToString();
        }
    }

    public override bool canInteract
    {
        get { return gameObject.activeInHierarchy; }
    }
    [SerializeField]
    private AudioClip[] closeOpenClips;
    [SerializeField]
    private AudioSource source;
    [SerializeField]
    private Animator _anim;
    [SerializeField]
    private bool isOpen = true;

    public override float interactTime
    {
        get
        {
            return 1f;
        }
    }

    public override void Use()
    {
        SwapOpen();
    }

    private void SwapOpen()
    {
        isOpen = !isOpen;
        // The integer Random.Range excludes its upper bound, so the index stays within the array.
        source.PlayOneShot(closeOpenClips[UnityEngine.Random.Range(0,closeOpenClips.Length)]);
        // Both this and the animator take !isOpen: when isOpen is true the collider is solid, and
        // when it is false the collider is a trigger.
        GetComponent<BoxCollider>().isTrigger = !isOpen;
        _anim.SetBool("isOpen", !isOpen);
    }
	
}
