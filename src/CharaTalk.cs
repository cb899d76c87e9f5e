using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The tutorial's talk window on "TalkChara": a character's name and one line. Each call gives
/// the tween that shows the change, which the caller waits on.
/// </summary>
public class CharaTalk : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private Text charaName;
    [SerializeField]
    private Text message;

    /// <summary>
    /// The character shown now, -1 before the first line.
    /// </summary>
    public int ShowCharaIdx { get; private set; } = -1;

    public Tween ShowTalk(int charaIdx, string msg)
    {
        ShowCharaIdx = charaIdx;
        charaName.text = ConstPhrase.TutorialCharaNames[charaIdx];
        message.text = msg;
        gameObject.SetActive(true);
        return canvasGroup.DOFade(1, 0.2f);
    }

    public Tween ChangeMessage(string msg)
    {
        message.text = msg;
        return canvasGroup.DOFade(1, 0.1f);
    }

    /// <summary>
    /// Fades out, then leaves the window inactive until the next ShowTalk.
    /// </summary>
    public Tween HideTalk()
    {
        return canvasGroup.DOFade(0, 0.2f).OnComplete(() => gameObject.SetActive(false));
    }
}
