/*
 * Plays the start text each time the panel is enabled. It shows READY? for 2 s, fades and zooms it
 * out, then shows GO! fading and shrinking back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ReadyingUI : MonoBehaviour
{
    public GameObject textObj;
    [Header("底部布局")]
    public Transform bottomPannel;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        textObj.GetComponent<Text>().text = "READY?";
        StartCoroutine(TextEffect());
    }

    IEnumerator TextEffect()
    {
        yield return new WaitForSeconds(2);
        // The outline is off during the fade and comes back on when the sequence ends.
        yield return StartCoroutine(FadeOut());
        yield return StartCoroutine(FadeIn());
        textObj.GetComponent<Outline>().enabled = true;
    }
    IEnumerator FadeOut()
    {
        textObj.GetComponent<Outline>().enabled = false;
        Text txt = textObj.GetComponent<Text>();
        float time = 0.1f;
        txt.CrossFadeAlpha(0, time, false);
        textObj.transform.DOScale(new Vector3(6, 6, 6), time);
        yield return new WaitForSeconds(time);
    }
    IEnumerator FadeIn()
    {
        Text txt = textObj.GetComponent<Text>();
        txt.text = "GO!";
        float time = 0.4f;
        txt.CrossFadeAlpha(1, time, false);
        textObj.transform.DOScale(new Vector3(1, 1, 1), time);
        // This waits one frame only, so the outline returns before the 0.4 s fade-in has finished.
        yield return null;
    }
}
