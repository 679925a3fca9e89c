/*
 * Drives a tutorial creature that chases the player and slows game time as it closes in. IEUpdate
 * runs as a per-frame coroutine until Health.Percents reaches zero, steering the NavMeshAgent,
 * feeding the animator's State speed and choosing an effect by distance. It then restores time
 * scale and player animation speed and plays the death animation, while Destroy stops and disables
 * navigation and the collider.
 */
using UnityEngine;
using System.Collections;

public class TutorialCreep_Scr : EnvironmentObject
{

    public Transform player;
    public Animation creepAnim;
    public Animator creepAnimator;

    public Transform selfTrans;
    public UnityEngine.AI.NavMeshAgent navMesh;
    public GameObject[] dropPrafabs;
    public Collider rigidCollider;

    private Vector3 oldPos;

    public const float endTime = 0.05f;

    public IEnumerator IEUpdate()
    {
        Vector3 vel;
        float speed;
        float length;
        Vector3 oldRot;

        creepAnimator.enabled = true;

        PlayerAttack.instance.anim.speed = 4f;

        while (Health.Percents > 0)
        {
            if (player == null)
            {
                if (GameObject.FindGameObjectWithTag("Player")) player = GameObject.FindGameObjectWithTag("Player").transform;
                else
                {
                    yield return null;
                    continue;
                }
            }

            while (creepAnimator.GetCurrentAnimatorStateInfo(0).IsName("roar")) yield return null;

            navMesh.stoppingDistance = 0f;
            if (navMesh.enabled) navMesh.SetDestination(player.position);

            vel = transform.position - oldPos;
            oldPos = transform.position;
            vel = transform.InverseTransformDirection(vel);
            // Measures forward speed from this frame's position change in local space; unscaled
            // delta time keeps the value independent of the timeScale changes below, and the
            // result is clamped to 0..navMesh.speed.
            speed = Mathf.Clamp(vel.z / Time.unscaledDeltaTime, 0f, navMesh.speed);

            creepAnimator.SetFloat("State", Mathf.Lerp(creepAnimator.GetFloat("State"), speed, Time.unscaledDeltaTime * 2f));

            length = Vector3.Distance(selfTrans.position, player.position);

            oldRot = selfTrans.localEulerAngles;
            selfTrans.LookAt(player.position);
            selfTrans.eulerAngles = Vector3.Lerp(oldRot, selfTrans.eulerAngles, Time.unscaledDeltaTime * 1f);

            // Bands are checked nearest first: at 3.8 units the first test fails and timeScale
            // becomes 0.25; inside 3 units the player auto-attacks along the camera ray, and at 5
            // or more nothing changes.
            if (length < 3f)
            {
                PlayerAttack.instance.Attack(new Ray(Camera.main.transform.position, Camera.main.transform.forward));
            }
            else if (length < 3.5f)
            {
                Time.timeScale = 0.05f;
                UserControl.Instance.SetAgresive(true);
            }
            else if (length < 4f)
            {
                Time.timeScale = 0.25f;

            }
            else if (length < 4.5f)
            {
                Time.timeScale = 0.5f;

            }
            else if (length < 5f)
            {
                creepAnimator.SetTrigger("Jump");
            }

            yield return null;
        }

        // Reached only when health runs out, undoing the slow motion and the 4x player animation
        // speed set at the start.
        Time.timeScale = 1f;

        PlayerAttack.instance.anim.speed = 1f;

        Debug.LogError("LionDead");
        creepAnimator.SetBool("Dead", true);
    }

    public override bool Destroy()
    {
        UnityEngine.AI.NavMeshAgent agent = GetComponent<UnityEngine.AI.NavMeshAgent>();

        if (gameObject.activeSelf && agent.enabled && agent.isOnNavMesh)
        {
            agent.Stop();
        }

        if (navMesh.isOnNavMesh)
        {
            navMesh.Stop();
        }

        navMesh.enabled = false;
        rigidCollider.enabled = false;

        return true;
    }
}
