/*
 * Each private method makes one call to the DarkroomController singleton, except CardDealed, which
 * plays a sound effect. PlayRareCardEffect passes its index through unchanged. The class holds no
 * state of its own.
 */
using UnityEngine;

public class LotAnimationEvent : MonoBehaviour
{
    void PackOpen()
    {
        DarkroomController.Instance.PlayPackOpenEffect();
    }

    void PackBgEffectActivate()
    {
        DarkroomController.Instance.PlayPackBgEffect();
    }

    void PackOpened()
    {
        DarkroomController.Instance.StartCameraAnimation();
    }

    void CameraAngleDowned()
    {
        DarkroomController.Instance.StartCardsAnimation();
    }

    void CardAnimationStarted()
    {
        DarkroomController.Instance.CardAnimationStarted();
    }

    void CardDealed()
    {
        Sound.PlaySe(Sound.SE.CardSteal1);
    }

    void PlayRareCardEffect(int index)
    {
        DarkroomController.Instance.PlayRareCardEffect(index);
    }

    void CardsAnimationComplete()
    {
        DarkroomController.Instance.CardsAnimationComplete();
    }
}
