/*
 * Shows a floating damage number. An instance already in use hands the call to a free pooled
 * instance. Otherwise it places itself at the hit point, slides and fades the text in and out, and
 * returns itself to the pool when done.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DamageNum : MonoBehaviour
{
    [SerializeField]
    private Text num;

    [SerializeField]
    private bool bActive = false;

	void Update () {
		if(!bActive && Input.GetKeyDown(KeyCode.Space))
        {
            bActive = true;
        }	
	}

    public Tween Damage(Vector3 pos, int damage)
    {
        if (bActive)
        {
            // Busy, so a free instance from the pool runs the same animation instead.
            return CardPoolManager.Instance.GetFreeDamage().Damage(pos, damage);
        }

        bActive = true;
        num.text = damage.ToString();
        var seq = DOTween.Sequence();
        seq.AppendCallback(() =>
        {
            // Runs when the sequence starts; it keeps the screen position of pos but sets its
            // depth to 15 in front of the UI effect camera.
            pos = BattleController.Instance.UIEffectCamera.WorldToScreenPoint(pos);
            pos.z = 15;
            pos = BattleController.Instance.UIEffectCamera.ScreenToWorldPoint(pos);
            transform.SetParent(transform.parent.parent, false);
            transform.position = pos;
        });
        seq.AppendInterval(0.3f);
        // Jumps the text right by 25, then slides it back to 0 while fading in, and later drifts
        // it to -25 while fading out.
        seq.Append(num.transform.DOLocalMoveX(25, 0.01f));
        seq.Append(num.DOFade(1, 0.1f));
        seq.Join(num.transform.DOLocalMoveX(0, 0.1f));
        seq.AppendInterval(0.3f);
        seq.Append(num.DOFade(0, 0.3f));
        seq.Join(num.transform.DOLocalMoveX(-25, 0.3f));
        seq.OnComplete(OnComplete);

        return seq;
    }

    void OnComplete()
    {
        CardPoolManager.Instance.RestitutionDamage(this);
        bActive = false;
    }
}
