/*
 * Runs a card-pack opening screen. The start-up coroutine waits for ULIAP to load, fills the shop
 * item buttons and resets the opening UI. OnPackOpenButton starts the OpenPack coroutine, which
 * fades the UI out, waits for a click, then shows cards five at a time from a CardProvider. It
 * polls playingCardAnimation, which StartCardsAnimation and CardsAnimationComplete set and clear,
 * and the hidden state of LotOkButton. ClickSkipButton stops that coroutine and hands the whole
 * set to LotCardViewer, and CloseLotSkip restores the screen. Staging blocks a second opening
 * until resetLotUl clears it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Unlight.Models;
using DG.Tweening;
using System.Linq;
using System;
using System.Collections.Generic;
using I2.Loc;
using System.Text.RegularExpressions;

public class DarkroomController : BaseController {
  /// <summary>
  /// Assigned only inside WaitIAP after ULIAP has loaded, so Instance is null before that.
  /// </summary>
  private static DarkroomController instance;

  public Text GemText;
  public Animator LotAnime;
  public Transform ItemView;
  public RealMoneyItem[] RealMoneyItems;
  public CanvasGroup uiCanvasGroup;
  public Camera GachaCamera;
  public Vector3 GachaCameraRotStart;
  public Vector3 GachaCameraRotEnd;
  public GameObject GachaPack;
  public GameObject GachaPackCap;
  public GameObject GachaPackCase;
  public ULIAP ULIAP;
  public float OpenWidth = 1f;
  /// <summary>
  /// Ids of the five cards in the current round; an empty array means no cards are left.
  /// </summary>
  private int[] currentCardIds;
  public Card[] GachaCards;
  public GameObject CardObjects;
  public Button BackButton;
  public Button OptionButton;
  public Button RateButton;
  public Image DontTouch;
  /// <summary>
  /// Set true by StartCardsAnimation and by OpenPack, and cleared by CardsAnimationComplete;
  /// OpenPack waits on it every frame.
  /// </summary>
  private bool playingCardAnimation;
  /// <summary>
  /// True from the start of OpenPack until resetLotUl; OnPackOpenButton ignores requests while it
  /// is set.
  /// </summary>
  private bool Staging;
  public Animator PackOpenAnimator;
  public Animator CameraAnimator;
  public Animator CardsAnimator;
  public Button TestButton;
  public RectTransform LotTouchButton;
  /// <summary>
  /// Layout positions captured once in initBasePositions; the counter and skip button bases are
  /// stored shifted off-screen.
  /// </summary>
  private Vector3 lotTouchButtonBasePosition;
  public RectTransform ProgressCounter;
  private Vector3 progressCounterBasePosition;
  public RectTransform ProgressCounterImage;
  public Text ProgressCountText;
  public Button SkipButton;
  public RectTransform SkipButtonRect;
  private Vector3 skipButtonBasePosition;
  public RectTransform SkipButtonImage;
  public Button LotOkButton;
  public ParticleSystem[] CaseParticleEffects;
  public ParticleSystem[] CaseOpenEffects;
  public ParticleSystem CaseOpenFlashEffect0;
  public ParticleSystem CaseOpenFlashEffect1;
  public ParticleSystem[] RareCardEffects;
  public Image FirstPackPanel;
  public Sprite[] FirstPackSprites;
  public Image MainPanel;
  public Sprite[] FirstMainPanelSprites;
  public LotCardViewer LotCardViewer;
  public CanvasGroup AnimationCardsCanvasGroup;

  /// <summary>
  /// Card count divided by five, e.g. 15 cards give 3 packs.
  /// </summary>
  private int packsNum;
  private Unlight.Models.Card[] allCardsData;
  private int openedPacksNum;
  /// <summary>
  /// Ids already shown on this screen; resetLotUl does not clear it, so it spans every opening
  /// here.
  /// </summary>
  private List<int> gotCardsId = new List<int>();
  private CardProvider cardProvider;
  private bool gotAnyRareCard;
  /// <summary>
  /// Effect tier from 0 to 3, used as an index into CaseOpenEffects and CaseParticleEffects.
  /// </summary>
  private int evaluation;
  /// <summary>
  /// Handle to the running OpenPack so ClickSkipButton can stop it.
  /// </summary>
  private Coroutine coroutine;

  /// <summary>
  /// Reference resolution; pixel offsets are scaled by the real screen size divided by these
  /// values.
  /// </summary>
  private readonly int BaseScreenWidth = 1280;
  private readonly int BaseScreenHeight = 720;

  public static DarkroomController Instance {
    get { return instance; }
  }

  void Awake() {
  }

  /// <summary>
  /// Hides BaseController.Start, so the base version has to be called explicitly.
  /// </summary>
  new void Start() {
    base.Start();
    StartCoroutine(WaitIAP());
  }

  /// <summary>
  /// Polls once per frame until ULIAP.Loaded, so every setup step below waits for that.
  /// </summary>
  IEnumerator WaitIAP() {
    while( !ULIAP.Loaded ) {
      yield return 0;
    }
    iapStarted();
    // Lang is used as a sprite index; when it is out of range the panel keeps its default sprite.
    if (Player.Instance.Lang < FirstPackSprites.Length) {
      FirstPackPanel.sprite = FirstPackSprites[Player.Instance.Lang];
    }
    if (Player.Instance.Lang < FirstMainPanelSprites.Length) {
      MainPanel.sprite = FirstMainPanelSprites [Player.Instance.Lang];
    }


    instance = this;
    InputGestureManager.Instance.CurrentCamera = Camera.main;
    InputGestureManager.Instance.AllOn();
    Sound.SwitchBgm(Sound.BGM.DarkRoom);
    initBasePositions();
    CardObjects.SetActive(false);
    resetLotUl();

    MainController.Instance.FadeOut(1.0f);
    LobbyController.Instance.CheckRealMoneyItemAny();
  }

  void OnEnable() {
    Player.Instance.Avatar.UpdateGemEvent += updateGemHandler;
    updateGemText();
  }

  void OnDisable() {
    Player.Instance.Avatar.UpdateGemEvent -= updateGemHandler;

  }

  /// <summary>
  /// Type 1 items show ULIAP's localized price, with "Not Found" when it returns "0"; other types
  /// show their Price after a full-width space. Num takes the first run of digits in the name ("Gem
  /// 100" gives "100") and falls back to "1".
  /// </summary>
  void iapStarted(){
    Debug.Log("iapStareted");
    for( int i=0; i<RealMoneyItems.Length; i++){
      Unlight.Models.RealMoneyItem item =  Unlight.Models.RealMoneyItem.Index(i);
      string name = string.Empty;
      decimal price = 0;
      string priceText = string.Empty;
      if (item.RmItemType == 1 ){
        name = item.Name;
        price = item.Price;
        priceText = price.ToString();
        name= item.Name;
        priceText = ULIAP.GetLocalizedPriceStr(item.Id);
        if (priceText == "0"){
          priceText = "Not Found";
        }
      }
      else{
        name = item.Name;
        price = item.Price;
        priceText = "　" + price.ToString();
      }
      RealMoneyItems[i].Id = item.Id;
      RealMoneyItems[i].Name.text = name == string.Empty ? item.Name : name;
      RealMoneyItems[i].Price.text = priceText;
      RealMoneyItems[i].RmItemType = item.RmItemType;
      RealMoneyItems[i].SetItemBg(item.RmItemType);
      RealMoneyItems[i].Item = item;
      var num = "1";
      var regex = new Regex(@"\d+");
      var match = regex.Match(item.Name);
      if (match.Success) {
        num = match.Value;
      }
      RealMoneyItems[i].Num.text = num;
      RealMoneyItems[i].SetInteractable(true);
    }
    // Runs after every button has been enabled above, so type 2 buttons end up gated by the gem
    // count.
    gemItemButtonSetIntaractable();
    LotOkButton.gameObject.SetActive(false);
    foreach (var pe in RareCardEffects) {
      pe.gameObject.SetActive(false);
    }
  }

  private void initBasePositions() {
    lotTouchButtonBasePosition = LotTouchButton.localPosition;
    // Moves the counter left by 1.2 times its scaled width: a width of 100 on a 1920-wide screen
    // gives 100*1920*1.2/1280 = 180 units. ShowProgressCounter adds the same offset back.
    progressCounterBasePosition = ProgressCounter.localPosition - new Vector3(ProgressCounterImage.sizeDelta.x * Screen.width * 1.2f / BaseScreenWidth, 0, 0);
    skipButtonBasePosition = SkipButtonRect.localPosition + new Vector3(SkipButtonImage.sizeDelta.x * Screen.width * 1.2f / BaseScreenWidth, 0, 0);
  }

  public void OnButtonGoLobby(){
    Sound.PlaySe(Sound.SE.Button1);
    Player.Instance.OffRealMoneyShop();
    MainController.Instance.SwitchState(MainController.SceneState.Lobby);
  }

  /// <summary>
  /// The coroutine handle is kept only when a new opening actually starts.
  /// </summary>
  public void OnPackOpenButton(Unlight.Models.Card[] cardSet) {
    foreach (Unlight.Models.Card c in cardSet) {
      Debugger.LogBlue(c.Id);
    }
    if (!Staging) {
      coroutine = StartCoroutine(OpenPack(cardSet));
    }
  }

  /// <summary>
  /// Queues the update on instance.Commands instead of touching the UI inside the event.
  /// </summary>
  public void updateGemHandler(object sender, EventArgs e) {
    instance.Commands += () => {
      updateGemText();
      gemItemButtonSetIntaractable();
    };
  }

  private void updateGemText() {
    GemText.text = Player.Instance.Avatar.Gems.ToString();
  }

  private void gemItemButtonSetIntaractable() {
    // Only type 2 items are priced in gems; with 300 gems, an item priced 500 is disabled.
    RealMoneyItem[] items = RealMoneyItems.Where(item => item.RmItemType == 2).ToArray();
    foreach (var item in items){
      item.SetInteractable(Player.Instance.Avatar.Gems >= item.Item.Price);
    }
  }

  public void OnDontTouch(bool on) {
    foreach (var item in RealMoneyItems) {
      item.Button.enabled = !on;
    }
    DontTouch.gameObject.SetActive(on);
  }

  /// <summary>
  /// packsNum is set before EvaluateCards because the evaluation thresholds read it.
  /// </summary>
  IEnumerator OpenPack(Unlight.Models.Card[] cardSet) {
    allCardsData = cardSet;
    packsNum = cardSet.Length / 5;
    OnDontTouch(true);
    evaluation = EvaluateCards(cardSet);
    cardProvider = new CardProvider (cardSet);
    foreach (Unlight.Models.Card c in cardSet) {
      Debugger.LogBlue(c.Id);
    }

    Staging = true;

    yield return 0;
    float animTime = 0.5f;
    Sequence seq = DOTween.Sequence();
    seq.Append(uiCanvasGroup.DOFade(0, animTime));
    seq.AppendCallback(() => uiCanvasGroup.gameObject.SetActive(false));
    Instance.JoinTween (seq);
    yield return new WaitForSeconds(animTime);

    // クリックされるまで待つ
    while (!Input.GetMouseButtonDown(0)) {
      yield return 0;
    }

    // 開封開始
    Sound.PlaySe(Sound.SE.Unlock);
    Instance.JoinTween (HideLotTouchButton ());
    PackOpenAnimator.SetTrigger("StartOpenAnimation");
    // Waits until StartCardsAnimation raises the flag, before the first batch is fetched.
    while (!playingCardAnimation) {
      yield return 0; // カードアニメーションが始まるのを待つ
    }
    currentCardIds = cardProvider.GetCardIds();
    while (currentCardIds.Length > 0) {
      // Raised here so the wait below lasts until CardsAnimationComplete clears it.
      playingCardAnimation = true;
      while (playingCardAnimation) {
        yield return 0;
      }
      Instance.JoinTween (ShowNewMark());
      animTime = 0.5f;
      yield return new WaitForSeconds(animTime);
      LotOkButton.gameObject.SetActive(true);
      // With 3 packs, skipping is allowed after rounds 1 and 2 but not after round 3.
      if (openedPacksNum < packsNum) {
        SkipButton.interactable = true;
      }
      // ClickLotOkButton hides the button, which releases this wait.
      while (LotOkButton.gameObject.activeInHierarchy) {
        yield return 0; // OKボタンが押されるまで待つ
      }
      resetEffects ();
      // The End and Start triggers still fire after the last batch; the loop ends once GetCardIds
      // returns an empty array.
      currentCardIds = cardProvider.GetCardIds();
      CardsAnimator.SetTrigger("EndCardsAnimation");
      CardsAnimator.SetTrigger("StartCardsAnimation");
    }
    CameraAnimator.SetTrigger("EndCameraAnimation");

    animTime = 0.5f;
    seq = DOTween.Sequence ();
    seq.PrependCallback (() => uiCanvasGroup.gameObject.SetActive (true));
    seq.Append (uiCanvasGroup.DOFade(1, animTime));
    Instance.JoinTween (seq);
    // Records every shown id as seen in DarkRoom so later ShowNewMark calls skip it.
    FlagManager.Instance.SetFlag (gotCardsId.ToArray(), FlagManager.Kind.DarkRoom);
    yield return new WaitForSeconds(animTime);
    resetLotUl();
  }

  /// <summary>
  /// Reads currentCardIds, so OpenPack has to fetch the batch before this runs.
  /// </summary>
  public void CardAnimationStarted() {
    openedPacksNum++;
    resetCardsId();
    updatePacksCount ();
  }

  /// <summary>
  /// Expects five GachaCards and a five-element currentCardIds.
  /// </summary>
  private void resetCardsId() {
    HideNewMark();
    for (int i=0;i<5;i++) {
      GachaCards[i].SetCard(currentCardIds[i]);
      GachaCards[i].Holder = Card.CardHolder.DarkRoom;
    }
  }

  /// <summary>
  /// Shows e.g. "2/3 Packs" only when there is more than one pack; the counter slides in on the
  /// first pack.
  /// </summary>
  private void updatePacksCount() {
    if (packsNum > 1) {
      ProgressCountText.text = string.Format ("{0}/{1} Packs", openedPacksNum, packsNum);
      if (openedPacksNum == 1) {
        Instance.JoinTween (ShowProgressCounter());
      }
    }
  }

  public Tween ShowProgressCounter() {
    Sequence s = DOTween.Sequence();
    s.Join(ProgressCounter.DOLocalMoveX(
      progressCounterBasePosition.x + ProgressCounterImage.sizeDelta.x * Screen.width * 1.2f / BaseScreenWidth,
      0.4f).SetEase(Ease.InExpo));
    s.Join(SkipButtonRect.DOLocalMoveX(
      skipButtonBasePosition.x - SkipButtonImage.sizeDelta.x * Screen.width * 1.2f / BaseScreenWidth,
      0.4f).SetEase(Ease.InExpo));
    return s;
  }

  /// <summary>
  /// A card gets the new mark when its id is unseen on this screen and has neither flag. The ids
  /// are added only after the loop, so two copies of one id in the same batch are both marked.
  /// </summary>
  public Tween ShowNewMark() {
    Sequence s = DOTween.Sequence();
    for (int i=0;i<5;i++) {
      if (!gotCardsId.Contains(GachaCards[i].ID) &&
        !FlagManager.Instance.HasFlag(GachaCards[i].ID, FlagManager.Kind.Card) &&
        !FlagManager.Instance.HasFlag(GachaCards[i].ID, FlagManager.Kind.DarkRoom)) {
        GachaCards [i].NewMarkDR.gameObject.SetActive (true);
        s.Join(GachaCards [i].NewMarkDR.rectTransform.DOPunchScale (new Vector3 (0.5f, 0.5f), 0.7f, 10, 1f));
      }
    }
    gotCardsId.AddRange(GachaCards.Select(c => c.ID).ToArray());
    return s;
  }

  /// <summary>
  /// Drops 200 reference pixels scaled by height, e.g. 300 on a 1080-high screen.
  /// </summary>
  public Tween HideLotTouchButton() {
    Sequence s = DOTween.Sequence();
    s.Join(LotTouchButton.DOLocalMoveY(
      lotTouchButtonBasePosition.y - 200 * Screen.height / BaseScreenHeight,
      0.3f).SetEase(Ease.InBack));
    return s;
  }

  /// <summary>
  /// Clearing Staging here is what lets OnPackOpenButton accept the next set.
  /// </summary>
  private void resetLotUl() {
    CardObjects.SetActive(false);
    Staging = false;
    openedPacksNum = 0;
    LotTouchButton.localPosition = lotTouchButtonBasePosition;
    ProgressCounter.localPosition = progressCounterBasePosition;
    SkipButtonRect.localPosition = skipButtonBasePosition;
    OnDontTouch(false);
  }

  public void HideNewMark() {
    for (int i=0;i<5;i++) {
      GachaCards [i].NewMarkDR.gameObject.SetActive (false);
    }
  }

  public void StartCameraAnimation() {
    CameraAnimator.SetTrigger("StartCameraAnimation");
  }

  public void StartCardsAnimation() {
    playingCardAnimation = true;
    CardObjects.SetActive(true);
    CardsAnimator.SetTrigger("StartCardsAnimation");
  }

  public void CardsAnimationComplete() {
    playingCardAnimation = false;
  }

  /// <summary>
  /// Hiding LotOkButton is what lets OpenPack continue.
  /// </summary>
  public void ClickLotOkButton() {
    SkipButton.interactable = false;
    Sound.PlaySe(Sound.SE.Button1);
    LotOkButton.gameObject.SetActive(false);
  }

  public void ClickLotRateButton() {
    Sound.PlaySe(Sound.SE.Button1);
    Application.OpenURL(ScriptLocalization.Get("lot_rate_url"));
  }

  /// <summary>
  /// Builds fifteen Card models (three packs) from fixed ids and queues OnPackOpenButton through
  /// Commands.
  /// </summary>
  public void TestStab() {
    OnDontTouch(true);

    int[] d = {
      1715,
      1005, 1005, 1015, 1050, 1050, 1060, 1065,
      1100, 1105, 1110, 1115, 1150, 1155, 1160
    };
    var cards = System.Array.ConvertAll (d, Unlight.Models.Card.ID);
    Instance.Commands += () => {
      Instance.OnPackOpenButton (cards);
    };
  }

  #region Evaluation
  // 演出処理
  public int EvaluateCards(Unlight.Models.Card[] cardSet) {
    // The threshold is packsNum/10 - 1, clamped at 0. With 3 packs it is 0, so any N5 card gives
    // tier 3. With 30 packs it is 2, so tier 3 needs an R5 or at least three N5 cards.
    int eval = 0;
    var sets = GetCardsNumEachLotRate (cardSet);
    if (sets ["R5"] > 0 || sets ["N5"] > ((packsNum / 10 - 1) > 0 ? packsNum / 10 - 1 : 0)) {
      eval = 3;
    } else if (sets ["N5"] > 0 || sets ["R4"] > 0 || sets ["N4"] > ((packsNum / 10 - 1) > 0 ? packsNum / 10 - 1 : 0)) {
      eval = 2;
    } else if (sets ["R3"] > 0 || sets ["N4"] > 0) {
      eval = 1;
    }
    gotAnyRareCard = sets ["R5"] + sets ["R4"] + sets ["R3"] > 0;
    return lowerEvaluation(eval);
  }

  /// <summary>
  /// Tier 3 drops to 2 with 15% odds; tier 2 becomes 0 with 10% and 1 with 20%; tier 1 becomes 0
  /// with 30%; tier 0 stays.
  /// </summary>
  private int lowerEvaluation(int e) {
    System.Random r = new System.Random();
    int rndm = r.Next(100);
    if (e == 3) {
      if (rndm < 15) {
        e = 2;
      }
    } else if (e == 2) {
      if (rndm < 10) {
        e = 0;
      } else if (rndm < 30) {
        e = 1;
      }
    } else {
      if (e == 1 && rndm < 30) {
        e = 0;
      }
    }
    return e;
  }

  /// <summary>
  /// The first flash always plays, the second only when a rare card was dealt, and the case effect
  /// matches the tier.
  /// </summary>
  public void PlayPackOpenEffect() {
    CaseOpenFlashEffect0.gameObject.SetActive(true);
    if (gotAnyRareCard) {
      CaseOpenFlashEffect1.gameObject.SetActive(true);
    }
    CaseOpenEffects [evaluation].gameObject.SetActive (true);
  }

  public void PlayPackBgEffect() {
    CaseParticleEffects [evaluation].gameObject.SetActive (true);
  }

  /// <summary>
  /// Plays for a rare card or any card with rarity 7 or higher.
  /// </summary>
  public void PlayRareCardEffect(int index) {
    if (GachaCards[index].CardData.IsRare || GachaCards[index].CardData.Rarity >= 7) {
      RareCardEffects [index].gameObject.SetActive (true);
    }
  }

  /// <summary>
  /// N counts ignore IsRare and N4 includes N5. R5 and R4 do not overlap, and R3 is the rare cards
  /// below rarity 7. Rarities 8 (rare), 7 and 5 (rare) give N5=1, N4=2, R5=1, R4=0, R3=1.
  /// </summary>
  private Dictionary<string, int> GetCardsNumEachLotRate(Unlight.Models.Card[] cardSet) {
    Dictionary<string, int> dic = new Dictionary<string, int> ();
    dic ["N5"] = cardSet.Count (c => c.Rarity >= 8);
    dic ["N4"] = cardSet.Count (c => c.Rarity >= 7);
    dic ["R5"] = cardSet.Count (c => c.IsRare && c.Rarity >= 8);
    dic ["R4"] = cardSet.Count (c => c.IsRare && c.Rarity == 7);
    dic ["R3"] = cardSet.Count (c => c.IsRare) - dic ["R5"] - dic ["R4"];
    return dic;
  }
  #endregion

  /// <summary>
  /// Turns every effect off between rounds so the next batch starts clear.
  /// </summary>
  private void resetEffects() {
    CaseOpenFlashEffect0.gameObject.SetActive (false);
    CaseOpenFlashEffect1.gameObject.SetActive (false);
    foreach (var pe in CaseOpenEffects) {
      pe.gameObject.SetActive (false);
    }
    foreach (var pe in CaseParticleEffects) {
      pe.gameObject.SetActive (false);
    }
    foreach (var pe in RareCardEffects) {
      pe.gameObject.SetActive (false);
    }
  }

  /// <summary>
  /// Stopping OpenPack skips its tail (fade-in, SetFlag, resetLotUl); CloseLotSkip does the fade-in
  /// and reset.
  /// </summary>
  public void ClickSkipButton() {
    SkipButton.interactable = false;
    LotOkButton.gameObject.SetActive(false);
    resetEffects();
    if (coroutine != null) {
      StopCoroutine(coroutine);
      coroutine = null;
    }
    LotCardViewer.Show(allCardsData);
  }

  /// <summary>
  /// The caller's tween plays first; the UI fades in, the viewer and animators are reset, and
  /// resetLotUl runs after 0.2 seconds.
  /// </summary>
  public void CloseLotSkip(Tween prependSec) {
    Sequence s = DOTween.Sequence();
    s.Append(prependSec);
    s.AppendCallback(() => uiCanvasGroup.gameObject.SetActive(true));
    s.Append (uiCanvasGroup.DOFade(1, 0.5f));
    s.AppendCallback(() => LotCardViewer.ResetUI());
    s.AppendCallback(() => {
      AnimationCardsCanvasGroup.alpha = 1f;
      CardsAnimator.SetTrigger("EndCardsAnimation");
      CardsAnimator.SetTrigger("StartCardsAnimation");
      CameraAnimator.SetTrigger("EndCameraAnimation");
    });
    s.AppendInterval(0.2f);
    s.AppendCallback(() => resetLotUl());
    Instance.JoinTween(s);
  }

  /// <summary>
  /// Hands out ids by position in batches of five: 15 cards give indices 0-4, 5-9 and 10-14, and
  /// then an empty array.
  /// </summary>
  class CardProvider {
    private Unlight.Models.Card[] cards;
    private int dischargedCount;

    public CardProvider(Unlight.Models.Card[] AllCards) {
      cards = AllCards;
    }

    public int[] GetCardIds() {
      if (dischargedCount >= cards.Length) {
        return new int[0];
      } else {
        var result = new int[5];
        for (var i=0; i<5; i++) {
          result[i] = cards[dischargedCount+i].Id;
        }
        dischargedCount += 5;
        return result;
      }
    }
  }
}
