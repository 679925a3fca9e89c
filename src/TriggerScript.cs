/*
 * Fires one of five static events when an object carrying PlayerStats enters this trigger,
 * choosing the event by the type set in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TriggerScript : MonoBehaviour {

	public enum TriggerType
	{
		TutorialCrouch,
		TutorialBucket, 
		TutorialRockFall,
        CubeEnter,
        LionAgression
	}

	public TriggerType type;

    public static event Action crouch;
    public static event Action bucket;
    public static event Action rockFall;
    public static event Action cubeEnter;
    public static event Action lionAgression;


    public Dictionary<TriggerType, Action> actions;

    

	
	void OnTriggerEnter(Collider _collider)
    {
        // Built on each entry because an event's delegate value is read when it is stored; a
        // dictionary built earlier would keep the subscribers of that moment.
        actions = new Dictionary<TriggerType, Action>
        {
            { TriggerType.TutorialCrouch, crouch},
            { TriggerType.TutorialBucket, bucket},
            { TriggerType.TutorialRockFall, rockFall},
            { TriggerType.CubeEnter, cubeEnter},
            { TriggerType.LionAgression, lionAgression},
        };

		if(_collider.GetComponent<PlayerStats>())
        {
            Action action;
            if (actions.TryGetValue(type, out action))
            {
                // An event with no subscribers is null and is skipped.
                if (action != null)
                    action();
            }
        }
    }
}
