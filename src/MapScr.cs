/*
 * Moves and rotates a minimap dot to follow the object tagged Player, searching for it each frame
 * until found.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapScr : MonoBehaviour {
    public RectTransform dotTrans;
    public float corr;

    Transform playerTrans;

    void Update() {
        if (playerTrans == null) {
            GameObject go = GameObject.FindGameObjectWithTag("Player");
            if (go)
                playerTrans = go.transform;
            return;
        }

        Vector3 size = dotTrans.root.GetComponentInParent<RectTransform>().sizeDelta;
        // World X and Z are scaled by corr and the root canvas size: with corr 0.001 and a
        // 500-wide canvas, x = 200 puts the dot at 100.
        dotTrans.localPosition = new Vector3(playerTrans.position.x * corr * size.x, playerTrans.position.z * corr * size.y, 0f);
        dotTrans.localEulerAngles = new Vector3(0f, 0f, -playerTrans.eulerAngles.y);

    }
}
