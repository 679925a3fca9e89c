/*
 * Sequences the opening of play after PlayerStats.playerStart fires: Scripting runs the optional
 * stand-up animation, the timed camera tutorial, then the sensitivity and settings screens, each
 * waiting for its own condition before the next begins. A PlayerPrefs key limits the step-by-step
 * panels to the first run, and public flag setters let the UI release the waiting steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialSystem : MonoBehaviour {

    public GameObject sensetivityCanvas;

    public GameObject[] panels;
    public GameObject[] playerFirstDeativate;
    private int step = 0;

    public bool isUpAtStart;
    public bool doTutorial;
    public bool setSence;
    public bool setSettings;

    IEnumerator tutorial;

    private static readonly string tutorialKey = "TUTORIAL";

    bool sensetivityFlag, settingsFlag;

    public Animator animator {
        get { return Control.ThirdPersonUserControl.instance.m_Character.m_Animator; }
    }

    private void Start() {

        // On the first run the panel sequence starts at 0 and the key is stored; later runs set
        // step to panels.Length, which makes NextStep return at once.
        if (!PlayerPrefs.HasKey(tutorialKey)) {
            step = 0;
            PlayerPrefs.SetInt(tutorialKey, 1);
        } else step = panels.Length;
    }

    void Awake() {

        if (!SettingsController.Instance.TPCamera || !SettingsController.Instance.FPCamera)
            return;

        SettingsController.Instance.TPCamera.enabled = false;
        SettingsController.Instance.FPCamera.enabled = false;
    }

    private void OnEnable() {
        PlayerStats.playerStart += StartTutorial;
    }

    private void OnDisable() {
        PlayerStats.playerStart -= StartTutorial;
    }

    void StartTutorial() {
        SettingsController.Instance.TPCamera.enabled = false;
        SettingsController.Instance.FPCamera.enabled = false;

        StartCoroutine(Scripting());
    }

    /// <summary>
    /// Advances by i and shows only panels[step]; with three panels, step 2 plus 1 gives 3, which
    /// hides every panel, and later calls do nothing. NextStep(0) just shows the current panel.
    /// </summary>
    public void NextStep(int i) {

        if (step >= panels.Length) return;
        else step += i;

        foreach (GameObject go in panels) {
            go.SetActive(step < panels.Length && go == panels[step]);
        }
    }

    IEnumerator Scripting() {

        SettingsController.Instance.SetCamerasEnable(false);
        // Overrides the inspector value: the sensitivity step runs only while the setSence key is
        // absent, and SetSettings creates that key, so only the key's presence matters.
        setSence = !PlayerPrefs.HasKey("setSence");

        if (isUpAtStart) yield return StartCoroutine(StandUp());
        if (doTutorial) yield return StartCoroutine(Tutorial());
        if (setSence) yield return StartCoroutine(SetSensetivity());
        if (setSettings) yield return StartCoroutine(SetSettings());

        yield break;
    }

    public void SetSensetivityFlag(bool state) {
        sensetivityFlag = state;
    }

    IEnumerator SetSensetivity() {

        InterfaceController.Instance.SetActivePanel(sensetivityCanvas);

        while (!sensetivityFlag) yield return null;

        InterfaceController.Instance.SetActivePanel(1);
    }

    public void SetSettingsFlag(bool state) {
        settingsFlag = state;
    }

    IEnumerator SetSettings() {

        SettingsController.Instance.OpenDialog();

        while (!settingsFlag) yield return null;

        PlayerPrefs.SetString("setSence", string.Empty);
    }

    IEnumerator StandUp() {

        Debug.LogWarning("StandUp");
        animator.SetBool("Start", true);

        SettingsController.Instance.SetCamerasEnable(false);
        InterfaceController.Instance.SetActivePanel(null);

        while (!animator.GetCurrentAnimatorStateInfo(0).IsName("laying")) yield return null;

        animator.SetBool("Start", false);
        yield break;
    }

    IEnumerator Tutorial() {
        Debug.LogWarning("Tutorial");
        SettingsController.Instance.TPCamera.enabled = true;
        // Waits 6 seconds of scaled time before setting the camera animator's FirstPlayer flag,
        // then 2 more before switching to the first-person camera.
        yield return new WaitForSeconds(6f);
        SettingsController.Instance.TPCamera.GetComponent<Animator>().SetBool("FirstPlayer", true);
        yield return new WaitForSeconds(2f);
        SettingsController.Instance.TPCamera.enabled = false;
        while (SettingsController.Instance.TPCamera.enabled) yield return null;

        SettingsController.Instance.FPCamera.enabled = true;

        InterfaceController.Instance.SetActivePanel(1);

        yield return null;

        NextStep(0);
    }

}
