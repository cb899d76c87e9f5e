/*
 * Fades a loading overlay in and out with DOTween and writes either "Loading" or a download
 * counter into its text. InitDownLoadInfo must be called before IncCount; for example, with a
 * total of 5 and two IncCount calls, the text reads "Download 2/5".
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// ローディング表示。
/// Also shows the asset download progress ("count/total") while AssetBundleDownloader runs.
/// </summary>
public class Loading : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Text infoText;

    private int count;
    private int total;

    public void Show(float time)
    {
        gameObject.SetActive(true);
        // Killing the running fade first stops an earlier Hide's completion callback from
        // deactivating the object after this Show.
        canvasGroup.DOKill();
        canvasGroup.DOFade(1.0f, time);
    }

    public void Hide(float time)
    {
        canvasGroup.DOKill();
        canvasGroup.DOFade(0.0f, time).OnComplete(() => gameObject.SetActive(false));
    }

    public void InitDownLoadInfo(int total)
    {
        this.total = total;
        count = 0;
    }

    public void ViewDownLoading()
    {
        infoText.text = string.Format("Download {0}/{1}", count, total);
    }

    public void IncCount()
    {
        count++;
        ViewDownLoading();
    }

    public void ViewLoading()
    {
        infoText.text = "Loading";
    }
}
