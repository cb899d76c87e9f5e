using UnityEngine;

public static partial class SceneTable
{
    /// <summary>
    /// The dark room (gem shop and pack opening): DarkroomController with its store, its four shop
    /// rows (one per real-money item order), the five cards a pack shows and their effects, the
    /// animated objects whose clip events LotAnimationEvent receives, the skip viewer and the
    /// card pool it takes its cards from. The remaining references are blank.
    /// </summary>
    static void BuildDarkroom()
    {
        var dr = new GameObject("DarkroomController").AddComponent<DarkroomController>();
        var t = dr.transform;
        dr.ULIAP = ScreenPart<ULIAP>(t, "ULIAP");
        new GameObject("CardPoolManager").AddComponent<CardPoolManager>();

        dr.uiCanvasGroup = ScreenPart<CanvasGroup>(t, "UI");
        dr.RealMoneyItems = new RealMoneyItem[4];
        for (int i = 0; i < dr.RealMoneyItems.Length; i++)
        {
            dr.RealMoneyItems[i] = ScreenPart<RealMoneyItem>(dr.uiCanvasGroup.transform, "Item" + i);
        }

        dr.CardObjects = new GameObject("CardObjects");
        dr.CardObjects.transform.SetParent(t, false);
        dr.GachaCards = new Card[5];
        dr.RareCardEffects = new ParticleSystem[5];
        for (int i = 0; i < 5; i++)
        {
            dr.GachaCards[i] = ScreenPart<Card>(dr.CardObjects.transform, "Card" + i);
            dr.RareCardEffects[i] = ScreenPart<ParticleSystem>(dr.GachaCards[i].transform, "RareEffect");
        }
        dr.CaseParticleEffects = new ParticleSystem[4];
        dr.CaseOpenEffects = new ParticleSystem[4];
        for (int i = 0; i < 4; i++)
        {
            dr.CaseParticleEffects[i] = ScreenPart<ParticleSystem>(t, "CaseParticle" + i);
            dr.CaseOpenEffects[i] = ScreenPart<ParticleSystem>(t, "CaseOpen" + i);
        }

        dr.PackOpenAnimator = ScreenPart<Animator>(t, "GachaPack");
        dr.CameraAnimator = ScreenPart<Animator>(t, "GachaCamera");
        dr.CardsAnimator = ScreenPart<Animator>(t, "GachaCards");
        dr.PackOpenAnimator.gameObject.AddComponent<LotAnimationEvent>();
        dr.CameraAnimator.gameObject.AddComponent<LotAnimationEvent>();
        dr.CardsAnimator.gameObject.AddComponent<LotAnimationEvent>();

        dr.LotCardViewer = ScreenPart<LotCardViewer>(t, "LotCardViewer");
        dr.LotCardViewer.gameObject.SetActive(false);
    }
}
