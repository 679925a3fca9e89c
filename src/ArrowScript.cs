/*
 * Flies a pooled arrow either homing onto an AI-driven target or along a free path that bends
 * downward, then hands it back to the pool. LaunchTo passes -1 for the arrow item to the inventory
 * and picks the coroutine; the homing path deals item damage plus a bonus on arrival and sticks to
 * the target, while the free path stops at the first raycast hit outside the player.
 */
using UnityEngine;
using System.Collections;
using GameItems;

public class ArrowScript : MonoBehaviour {

    [SerializeField]
    private TrailRenderer trailRenderer;
    public float launchForce = 10;
    [SerializeField]
	private Transform selfTrans;
    private Vector3 startPos;
    private Vector3 virtPos;
    private Vector3 actPos;
    private float startDistance;
    private float curDistance;
    public Transform targetTrans;
    public EnvironmentObject eo;
    private IEnumerator followTarget;
    private float speed;
    private Vector3 newPos;
    private Ray ray;
    private RaycastHit hit;
   
  //* Стрелу снарядить в цель.
  // eo - кому выпускается стрела, если null -- выпустить согласно
  // направлению, startDamage - доп. урон стрелы.
    public void LaunchTo(EnvironmentObject eo = null, int startDamage = 0)
    {
       
            // Targets without a SmartAI component are dropped, so the arrow takes the free path
            // instead.
            if (eo && eo.GetComponent<AI.SmartAI>() == null) eo = null;

            InventoryDB.inventoryDB.AddItem((int)AllItems.MakeshiftWoodenArrows, -1, true);

        this.eo = eo;
        if (eo)
          targetTrans = eo.transform;
        followTarget = (eo == null) ? FollowTargetSimple() : FollowTarget(startDamage);
        StartCoroutine(followTarget);
  }         

    IEnumerator FollowTarget(int startDamage)
    {
        trailRenderer.enabled = true;
        startPos = selfTrans.position;

        virtPos = startPos;
        curDistance = float.PositiveInfinity;
        while (curDistance > 1f)
        {
            // This is recomputed every frame because the target may move, keeping the arc ratio
            // tied to the current gap.
            startDistance = Vector3.Distance(startPos, targetTrans.position);

            virtPos = Vector3.MoveTowards(virtPos, targetTrans.position, Time.deltaTime * launchForce);
            curDistance = Vector3.Distance(virtPos, targetTrans.position);

            // Lift follows a sine of progress: at launch the ratio is 1 and the lift 0, halfway it
            // is 0.5 giving the full h, and on arrival it returns to 0.
            actPos = virtPos + (Vector3.up * h) * Mathf.Sin(Mathf.PI * (1f - curDistance / startDistance));

            // The 90-degree turn about X lays the arrow's up axis along its flight, the axis the
            // free path uses as forward.
            selfTrans.rotation = Quaternion.LookRotation(actPos - selfTrans.position) * Quaternion.Euler(90, 0, 0);

            selfTrans.position = actPos;

            yield return null;
        }
        trailRenderer.enabled = false;

        int damage = BalanceManager.GetItemData(AllItems.MakeshiftWoodenArrows).damageScores;
        eo.GetDamage(damage + startDamage, DamageType.Animal, PlayerStats.instance.transform);

        if (Interface_TargetInfo.instance != null)
            Interface_TargetInfo.instance.SetInto(eo.Health.Percents, eo.objectType.ToString());

        selfTrans.parent = targetTrans;
       
        Debug.Log(targetTrans.name);
        SmartPool.Instance.Despawn(this.gameObject, 1);
        StopCoroutine(followTarget);
        followTarget = null;

    }
    
    [SerializeField]
    [Range(0, 10)]
    float h = 10;
    public float gravForce = 1.5f;
    IEnumerator FollowTargetSimple()
    {
        trailRenderer.enabled = true;
        while (true)
        {
            // Gravity is a constant downward velocity; because the arrow is then turned toward
            // newPos, its up axis tilts lower each frame and the path curves.
            newPos = selfTrans.position + (selfTrans.up * launchForce + Vector3.down * gravForce) * Time.deltaTime;
            speed = Vector3.Distance(newPos, selfTrans.position);
            ray = new Ray(selfTrans.position, selfTrans.up);
            // The ray length equals this frame's step, so anything between the old and new
            // positions is caught before the move.
            if (Physics.Raycast(ray, out hit, speed, -1, QueryTriggerInteraction.Ignore)
                && hit.transform.root != GameObject.FindGameObjectWithTag("Player").transform.root)
            {
                enabled = false;
                break;
            }

            else
            {
                selfTrans.LookAt(newPos);
                selfTrans.rotation *= Quaternion.Euler(90, 0, 0);
                selfTrans.position = newPos;
            }
            
            yield return null;

        }
        trailRenderer.enabled = false;
        SmartPool.Instance.Despawn(this.gameObject, 3);
    }
}
