using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class WFX_AutoDestructShuriken : MonoBehaviour
{
    public bool OnlyDeactivate;

    void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive ()
    {
        while(true) {
            yield return new WaitForSeconds(0.5f);
            if(!this.GetComponent<ParticleSystem>().IsAlive(true)) {
                if(OnlyDeactivate)
                { 
                    #if UNITY_3_5
                        this.gameObject.SetActiveRecursively(false);
                    #else
                        this.gameObject.SetActive(false);
                    #endif
                } else
                    GameObject.Destroy(this.gameObject);
                break;
            }
        }
    }
}
