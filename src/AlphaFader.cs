/*
 * Fades the alpha of the CanvasGroup on this object from its current value to fadeInAlpha or
 * fadeOutAlpha over duration seconds, shaped by animCurve.
 */
using System.Collections;
using UnityEngine;

public class AlphaFader : MonoBehaviour {

    public float fadeOutAlpha;
    public AnimationCurve animCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public float fadeInAlpha = 1;
    public float duration = 1;

    public void FadeIn()
    {
        // A fade still running is stopped, so only the newest one writes alpha.
        StopAllCoroutines();
        StartCoroutine(StartFadePanel(true));
    }

    public void FadeOut()
    {
        StopAllCoroutines();
        StartCoroutine(StartFadePanel(false));
    }

    IEnumerator StartFadePanel(bool isFadeIn)
    {
        float startTime = Time.time;
        float startAlpha = transform.GetComponent<CanvasGroup>().alpha;
        // The alpha follows startAlpha + deltaAlpha * curve. For example, fading in from 0.4 to 1
        // on a linear curve gives 0.7 at half the duration. The line after the loop then writes
        // the exact end value.
        float deltaAlpha = isFadeIn ? fadeInAlpha - startAlpha : fadeOutAlpha - startAlpha;
        while (Time.time - startTime < duration)
        {
            transform.GetComponent<CanvasGroup>().alpha = startAlpha + deltaAlpha * animCurve.Evaluate((Time.time - startTime) / duration);
            yield return null;
        }
        transform.GetComponent<CanvasGroup>().alpha = startAlpha + deltaAlpha;
    }

}
