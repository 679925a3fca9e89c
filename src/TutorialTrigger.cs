/*
 * Raises the static tutorialEnd action whenever a Player-tagged collider leaves this trigger.
 */
using UnityEngine;
using System;

public class TutorialTrigger : MonoBehaviour {

    public static Action tutorialEnd;

    void OnTriggerExit(Collider _collider) {
        if (_collider.CompareTag("Player")) {
            if (tutorialEnd != null) tutorialEnd();
        }
    }
}
