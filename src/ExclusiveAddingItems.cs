/*
 * Plays a reveal sequence for the items in itemsToAdd. The background fades in and starts
 * spinning, then a caption, either given or picked at random, fades in. One pooled icon is spawned
 * per entry before the accept button appears. Scripting chains these steps by yielding nested
 * coroutines, so it has to be run through StartCoroutine. AlphaFade is static but reads
 * Instance.toNextStage, so a set flag finishes the current fade at once.
 */
using GALMEZA.Reusable;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ExclusiveAddingItems : MonoBehaviour
{
    public static ExclusiveAddingItems Instance;
    [SerializeField]
    private Text actionText;
    [SerializeField]
    private Transform root;
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private GameObject acceptButton;
    [SerializeField]
    private Transform bg;
    private bool toNextStage = false;
    List<GameObject> spawned = new List<GameObject>();
    /// <summary>
    /// Item id to count; each pair becomes one spawned icon.
    /// </summary>
    public Dictionary<int,int> itemsToAdd = new Dictionary<int, int>();
    static string[] sPre = new[] { "Заказыаем в китае.", "Платим налоги.", "Догоняем курьера.", "Жертуем на благоторительность." };
    static string[] sAct = new[] { "Открываем пакет...", "Заглядыаем внутрь..." };
    static string[] sPost = new[] { "Кормим программистов...", "Завидуем!", "Поздравляем!" };
    /// <summary>
    /// The background keeps spinning for as long as this stays true.
    /// </summary>
    private bool rotate = true;
    void Awake()
    {
        Instance = this;
    }
    IEnumerator AddingItems(Transform root, GameObject prefab)
    {
        // Spawns one icon per frame and keeps each in spawned, so the next Scripting run can
        // return it to the pool.
        foreach (var item in itemsToAdd)
        {
            GameObject go = SmartPool.Instance.Spawn(prefab, root);
            spawned.Add(go);
            go.GetComponent<IconRoot>().SetItemById(item.Key, item.Value);
            yield return null;
        }
    }
    /// <summary>
    /// Color.black is (0,0,0,1), so adding it changes only alpha. At speed 1 and 60 frames per
    /// second, alpha rises about 0.017 per frame, taking roughly 59 frames to go from 0 to 0.99.
    /// </summary>
    public static IEnumerator AlphaFade(Graphic img, bool isPlus, float speedPerSecond = 1)
    {
        // The shared skip flag is reset at the start of each fade. If it becomes set mid-fade,
        // alpha jumps by a full 1 in the fade's direction and the loop ends.
        Instance.toNextStage = false;
        while (isPlus ? img.color.a < 0.99f : img.color.a > 0.01)
        {
            if (Instance.toNextStage)
            {
                img.color += Color.black * (isPlus ? 1 : -1);
                break;
            }
            img.color += Color.black * Time.deltaTime * speedPerSecond * (isPlus ? 1 : -1);
            yield return null;
        }
    }
    public IEnumerator Scripting(string text)
    {
        if (spawned.Count > 0){
        foreach (var go in spawned) { SmartPool.Instance.Despawn(go); }
        }
        spawned.Clear();
        root.gameObject.SetActive(true);
        acceptButton.SetActive(false);
        // Subtracting Color.black lowers alpha by 1, so an opaque background starts invisible
        // before fading in.
        bg.GetComponent<Image>().color -= Color.black;
        yield return AlphaFade(bg.GetComponent<Image>(), true, 1);
        // Started as its own coroutine so the spin continues while the rest of the sequence runs.
        this.StartCoroutine(Rotate(bg, 10));
        // An empty text plays three random captions, which also fade the background back out; a
        // given text leaves the background visible.
        if (text == string.Empty)
        {
            yield return FunnyTexts();
        }

        else
        {
            actionText.text = text;
            yield return AlphaFade(actionText, true, 1);
        }
        yield return AddingItems(root, prefab);
        actionText.text = "Забирайте!";
        actionText.color = Color.white;
        acceptButton.SetActive(true);
        yield break;
    }
    IEnumerator FunnyTexts()
    {
        // Each caption starts transparent, fades in and then fades out before the next one is set.
        actionText.color -= Color.black;
        SetRandomText(actionText, sPre);
        yield return AlphaFade(actionText, true, 1);
        yield return AlphaFade(actionText, false, 1);
        actionText.color -= Color.black;
        SetRandomText(actionText, sAct);
        yield return AlphaFade(actionText, true, 1);
        yield return AlphaFade(actionText, false, 1);
        actionText.color -= Color.black;
        SetRandomText(actionText, sPost);
        yield return AlphaFade(actionText, true, 1);
        yield return AlphaFade(actionText, false, 1);
        yield return AlphaFade(bg.GetComponent<Image>(), false, 1);
    }
    private void SetRandomText(Text text, string[] arr)
    {
        // Random.Range with int bounds excludes the upper bound, so the index always falls inside
        // the array.
        text.text = arr[UnityEngine.Random.Range(0, arr.Length)];
    }
    IEnumerator Rotate(Transform transf, float speedPerSecond)
    {
        while (rotate)
        {
            transf.Rotate(0, 0, Time.deltaTime * speedPerSecond);
            yield return null;
        }
    }
}
