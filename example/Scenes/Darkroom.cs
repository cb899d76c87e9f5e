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
        dr.ULIAP = Boot.Child(t, "ULIAP").AddComponent<ULIAP>();
        new GameObject("CardPoolManager").AddComponent<CardPoolManager>();

        dr.uiCanvasGroup = Boot.Child(t, "UI").AddComponent<CanvasGroup>();
        dr.RealMoneyItems = new RealMoneyItem[4];
        for (int i = 0; i < dr.RealMoneyItems.Length; i++)
        {
            dr.RealMoneyItems[i] = Boot.Child(dr.uiCanvasGroup.transform, "Item" + i).AddComponent<RealMoneyItem>();
        }

        dr.CardObjects = new GameObject("CardObjects");
        dr.CardObjects.transform.SetParent(t, false);
        dr.GachaCards = new Card[5];
        dr.RareCardEffects = new ParticleSystem[5];
        for (int i = 0; i < 5; i++)
        {
            dr.GachaCards[i] = Boot.Child(dr.CardObjects.transform, "Card" + i).AddComponent<Card>();
            dr.RareCardEffects[i] = Boot.Child(dr.GachaCards[i].transform, "RareEffect").AddComponent<ParticleSystem>();
        }
        dr.CaseParticleEffects = new ParticleSystem[4];
        dr.CaseOpenEffects = new ParticleSystem[4];
        for (int i = 0; i < 4; i++)
        {
            dr.CaseParticleEffects[i] = Boot.Child(t, "CaseParticle" + i).AddComponent<ParticleSystem>();
            dr.CaseOpenEffects[i] = Boot.Child(t, "CaseOpen" + i).AddComponent<ParticleSystem>();
        }

        dr.PackOpenAnimator = Boot.Child(t, "GachaPack").AddComponent<Animator>();
        dr.CameraAnimator = Boot.Child(t, "GachaCamera").AddComponent<Animator>();
        dr.CardsAnimator = Boot.Child(t, "GachaCards").AddComponent<Animator>();
        dr.PackOpenAnimator.gameObject.AddComponent<LotAnimationEvent>();
        dr.CameraAnimator.gameObject.AddComponent<LotAnimationEvent>();
        dr.CardsAnimator.gameObject.AddComponent<LotAnimationEvent>();

        dr.LotCardViewer = Boot.Child(t, "LotCardViewer").AddComponent<LotCardViewer>();
        dr.LotCardViewer.gameObject.SetActive(false);
    }
}
