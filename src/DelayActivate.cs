/*
 * Enables the assigned behaviour once, the configured number of seconds after this component
 * starts.
 */
using UnityEngine;

public class DelayActivate : MonoBehaviour
{

    [SerializeField]
    private float delay;

    [SerializeField]
    private Behaviour beh;

    void Start ()
    {
        Invoke(nameof(Activate), delay);
    }

    private void Activate()
    {
        beh.enabled = true;
    }

}
