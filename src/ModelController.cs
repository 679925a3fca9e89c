using UnityEngine;

public class ModelController : EnvironmentObject
{
    public Transform leftHand;
    public Transform rightHand;

    //Unequip Func
    public void UnequipAll()
    {

        //Left Hand
        foreach (Transform child in leftHand)
        {
            // Destroy is deferred to the end of the frame, so children stay attached while this
            // loop iterates over them.
            Destroy(child.gameObject); //Destroy the child object
        }

        //Right Hand
        foreach (Transform child in rightHand)
        {
            Destroy(child.gameObject); //Destroy the child object
        }

    }


}
