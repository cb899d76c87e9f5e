using UnityEngine;
using System;
using DG.Tweening;

/// <summary>
/// 画面全体のフェード。
/// FadeIn covers the screen, FadeOut uncovers it; each runs its callback when done.
/// </summary>
public class Fade : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;

    public void FadeIn(float time, Action act)
    {
        To(1.0f, time, act);
    }

    public void FadeOut(float time, Action act)
    {
        To(0.0f, time, act);
    }

    private void To(float alpha, float time, Action act)
    {
        canvasGroup.DOFade(alpha, time).OnComplete(() =>
        {
            if (act != null)
            {
                act();
            }
        });
    }
}
