/*
 * Singleton that holds aim and limb IK settings and a coroutine that swims the character up toward
 * a fixed height. SwimEnum removes global gravity while it runs and restores it to -9.81 on exit.
 * It then clears swimEnum so it can be started again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GALMEZA.Patterns;

public class Opponent_Scr : Singleton<Opponent_Scr> {
    //Global
    public float vert = 0F;
    public float hor = 0F;

    public float state = 0F;

    public bool isJump;

    //retarget hand
    public CharacterMain charMain;

    public Vector3 aimOffset;

    private GameObject newArrow;
    private bool isArrow;
    private bool isAttack;

    public Limb[] limbs;
    public float weightIKGain = 0.5F;
    private float weightFloat;

    #region Swim

    private IEnumerator swimEnum = null;
    #endregion
    private void LateUpdate()
    {
    }

    void OnAnimatorIK()
    {
    }

    #region Swim

    private IEnumerator SwimEnum() {
        charMain.IKBodyWeight = 0;
        charMain.anim.SetBool("Swim", true);

        // Physics.gravity is global, so this affects every rigidbody in the scene.
        Physics.gravity = Vector3.zero;
        // Below 9.2 the character rises at one unit per second while isJump is set. Between 9.2
        // and 9.3 it receives no velocity.
        while (transform.position.y < 9.3f) {
            Vector3 charVelocity = Vector3.zero;
            if (isJump && transform.position.y < 9.2f)
                charVelocity = Vector3.up;
            charMain.charContr.Move(charVelocity * Time.deltaTime);
            // During the swim the body IK weight follows 90% of the animator's RHWeight.
            charMain.IKBodyWeight = charMain.anim.GetFloat("RHWeight") * 0.9f;

            yield return null;
        }

        Physics.gravity = -Vector3.up * 9.81f;
        charMain.anim.SetBool("Swim", false);

        charMain.IKBodyWeight = 0.9f;
        swimEnum = null;
    }
    #endregion

}
