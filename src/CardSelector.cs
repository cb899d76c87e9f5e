/*
 * Runs a panel where the player picks cards, dice colors or text choices for a power, between a
 * lower bound (must) and an upper bound (may). Each Open method sets the bounds and calls its Init
 * method, which loads allCardIds and binds the slots. A tap does not check a slot directly:
 * SelectCardCheck or ClearCardCheck sends a request to BattleController and sets bServerWaiting.
 * The matching Success or Failure reply then updates selectedIndexis and the slot, and releases
 * the lock. Paging grows the last slot (SpareCard) in at one end while a slot at the other end
 * shrinks out, and then rebinds every slot.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class CardSelector : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI Title;
    [SerializeField]
    private TextMeshProUGUI Caption;
    [SerializeField]
    private TextMeshProUGUI Counter;

    [SerializeField]
    private Image UpDownButton;
    [SerializeField]
    private Button LeftButton;
    [SerializeField]
    private Button RightButton;
    [SerializeField]
    private Button OKButton;

    /// <summary>
    /// The last element is kept as SpareCard for page animations, so only Length - 1 slots show
    /// cards.
    /// </summary>
    [SerializeField]
    private SelectCard[] SelectCards;
    private SelectCard SpareCard;

    [SerializeField]
    private Image[] DiceImages;

    [SerializeField]
    private GameObject[] ChoicesObj;
    [SerializeField]
    private TextMeshProUGUI[] ChoicesText;

    [SerializeField]
    private Sprite UpButtonSprite;
    [SerializeField]
    private Sprite DownButtonSprite;
    [SerializeField]
    public Sprite NonCheckSprite;
    [SerializeField]
    public Sprite CheckSprite;

    /// <summary>
    /// UpPos and DownPos are the local Y values the panel moves to when OnUpDownButton raises or
    /// lowers it.
    /// </summary>
    [SerializeField]
    private float UpPos;
    [SerializeField]
    private float DownPos = -520;
    /// <summary>
    /// Width of a visible slot when paging; a preferredWidth of 0 hides a slot without deactivating
    /// it.
    /// </summary>
    [SerializeField]
    private float CardWidth = 140;

    /// <summary>
    /// Holds positions within allCardIds, not card ids, that a reply has confirmed. It outlives
    /// paging, so rebound slots keep their checks.
    /// </summary>
    private List<int> selectedIndexis = new List<int>();
    private List<int> allCardIds = new List<int>();

    /// <summary>
    /// True while the panel is raised; input gestures are off in that state.
    /// </summary>
    private bool bUp = true;

    /// <summary>
    /// may is the most selections allowed and must the fewest; OK is enabled once selectedCount
    /// reaches must.
    /// </summary>
    private int may, must;
    private int selectedCount;
    /// <summary>
    /// pageNum is the allCardIds index shown in the first slot, and pageMax is its largest value.
    /// </summary>
    private int pageMax, pageNum;
    /// <summary>
    /// Number of cards shown at once; it sets pageMax and picks the card that enters on a right
    /// move.
    /// </summary>
    private int page1Max = 5;

    /// <summary>
    /// Held while a select, clear or finish request waits for its reply, or while a page animation
    /// runs; user handlers return early while it is set.
    /// </summary>
    private bool bServerWaiting;
    private float moveTime = 0.2f;
    /// <summary>
    /// When set, requests and replies take the choice path (SelectSelectChoice, ClearSelectChoice,
    /// IndexOf mapping) instead of the card path.
    /// </summary>
    private bool bDice;
    [SerializeField]
    private GameObject DontTouch;

    // Use this for initialization
    void Start()
    {
        // Each slot takes its pooled card only here; the Init methods rebind the slots. The panel
        // then stays hidden until an Open call.
        for (int i = 0; i < SelectCards.Length; ++i)
        {
            SelectCards[i].SetParent(this);
        }
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitChoices(string[] choices)
    {
        for (int i = 0; i < ChoicesObj.Length; ++i)
        {
            ChoicesObj[i].SetActive(true);
        }
        // Bounded by both arrays, so extra choices are dropped and unused labels keep their old
        // text.
        for (int i = 0; i < ChoicesText.Length && i < choices.Length; ++i)
        {
            ChoicesText[i].text = choices[i];
        }
        for (int i = 0; i < DiceImages.Length; ++i)
        {
            DiceImages[i].gameObject.SetActive(false);
        }

        OKButton.interactable = must <= selectedCount;
        Counter.text = "";

        // 前回の情報と選抜番号のリセット
        allCardIds.Clear();
        // Each slot's ID is its own position, so picking choice i sends i.
        allCardIds.AddRange(new int[] { 0, 1 });
        selectedIndexis.Clear();

        pageNum = 0;
        pageMax = 0;

        LeftButton.gameObject.SetActive(false);
        RightButton.gameObject.SetActive(false);

        // Choices and dice do not page, so the spare slot is collapsed to zero width and zero
        // scale.
        SpareCard = SelectCards[SelectCards.Length - 1];
        SpareCard.layoutElement.preferredWidth = 0;
        SpareCard.Scaler.transform.localScale = Vector3.zero;

        for (int i = 0; i < SelectCards.Length; ++i)
        {
            SelectCards[i].layoutElement.preferredWidth = 280;
            if (i < allCardIds.Count)
            {
                SelectCards[i].layoutElement.gameObject.SetActive(true);
                SelectCards[i].SetDice(i, allCardIds[i], false);
            }
            else
            {
                SelectCards[i].layoutElement.gameObject.SetActive(false);
            }
        }
        // Requests the second choice through the normal path whenever may is above 0.
        OnSelectButton(1);
    }
    public void InitDice(int[] colors)
    {
        for (int i = 0; i < ChoicesObj.Length; ++i)
        {
            ChoicesObj[i].SetActive(false);
        }
        for (int i = 0; i < DiceImages.Length; ++i)
        {
            DiceImages[i].gameObject.SetActive(true);
        }

        // must is already set by the Open method, so a must of 0 starts with OK enabled.
        OKButton.interactable = must <= selectedCount;
        Counter.text = "";

        // 前回の情報と選抜番号のリセット
        allCardIds.Clear();
        // Colors are stored as values; a reply carries a color back, which SelectTmpCardSuccess
        // maps to its position with IndexOf.
        allCardIds.AddRange(colors);
        selectedIndexis.Clear();

        pageNum = 0;
        pageMax = 0;

        LeftButton.gameObject.SetActive(false);
        RightButton.gameObject.SetActive(false);

        SpareCard = SelectCards[SelectCards.Length - 1];
        SpareCard.layoutElement.preferredWidth = 0;
        SpareCard.Scaler.transform.localScale = Vector3.zero;

        for (int i = 0; i < SelectCards.Length; ++i)
        {
            SelectCards[i].layoutElement.preferredWidth = 140;
            if (i < allCardIds.Count)
            {
                SelectCards[i].layoutElement.gameObject.SetActive(true);
                SelectCards[i].SetDice(i, allCardIds[i], false);
            }
            else
            {
                SelectCards[i].layoutElement.gameObject.SetActive(false);
            }
        }
    }

    public void Init(int[] ids)
    {
        for (int i = 0; i < ChoicesObj.Length; ++i)
        {
            ChoicesObj[i].SetActive(false);
        }
        for (int i = 0; i < DiceImages.Length; ++i)
        {
            DiceImages[i].gameObject.SetActive(false);
        }
        // Open has already zeroed selectedCount, so the counter shows 0 out of may.
        UpdateSelectCount();

        // 前回の情報と選抜番号のリセット
        allCardIds.Clear();
        allCardIds.AddRange(ids);
        selectedIndexis.Clear();

        pageNum = 0;
        // Example: 8 ids with page1Max 5 give pageMax 3, so pageNum steps from 0 to 3, one card
        // per press. Five ids or fewer give 0 and no right arrow.
        pageMax = Mathf.Max(allCardIds.Count - page1Max, 0);

        LeftButton.gameObject.SetActive(false);
        RightButton.gameObject.SetActive(!(pageMax == 0));

        SpareCard = SelectCards[SelectCards.Length - 1];
        SpareCard.Scaler.transform.localScale = Vector3.zero;

        for (int i = 0; i < SelectCards.Length; ++i)
        {
            SelectCards[i].layoutElement.preferredWidth = 140;
            if (i < allCardIds.Count)
            {
                SelectCards[i].layoutElement.gameObject.SetActive(true);
                SelectCards[i].SetCard(i, allCardIds[i], false);
            }
            else
            {
                SelectCards[i].layoutElement.gameObject.SetActive(false);
            }
        }
        // After the loop, so the spare slot stays hidden at zero width while active.
        SpareCard.layoutElement.preferredWidth = 0;
    }

    public bool IsAddSelect(bool bAdd = true)
    {
        // Removing is always allowed; adding is allowed only while selectedCount is below may. For
        // example, may 2 with 2 selected blocks a third.
        return (selectedCount < may || !bAdd);
    }

    public void AddSelect(int i)
    {
        selectedCount += i;
        UpdateSelectCount();
    }

    public void UpdateSelectCount()
    {
        OKButton.interactable = must <= selectedCount;
        Counter.text = string.Format(ConstPhrase.SelectedCount, selectedCount, may);
    }

    public void MovePage(bool bDirRight)
    {
        // Both arrows stay disabled for the whole animation; the callbacks at the end of the
        // sequence release them in order.
        bServerWaiting = true;
        RightButton.interactable = false;
        LeftButton.interactable = false;

        SpareCard.layoutElement.preferredWidth = 0;
        SpareCard.Scaler.transform.localScale = Vector3.zero;

        // OnLeftButton passes true after decrementing pageNum, so the new first card,
        // allCardIds[pageNum], enters at the left.
        if (bDirRight)
        {
            int cardIndex = pageNum;
            SpareCard.layoutElement.transform.SetSiblingIndex(0);
            SpareCard.SetCard(0, allCardIds[cardIndex], selectedIndexis.Contains(cardIndex));
        }
        else
        {
            // OnRightButton incremented pageNum first, so the card entering at the right is the
            // last of the new window; for example, pageNum 1 with page1Max 5 gives index 5.
            int cardIndex = pageNum + page1Max - 1;
            SpareCard.layoutElement.transform.SetSiblingIndex(10);
            SpareCard.SetCard(0, allCardIds[cardIndex], selectedIndexis.Contains(cardIndex));
        }

        var seq = DOTween.Sequence();
        // The spare grows to scale 100 and CardWidth while the outgoing slot shrinks to zero, all
        // joined so they run together over moveTime.
        seq.Join(SpareCard.Scaler.DOScale(100, moveTime));
        seq.Join(DOTween.To(
            () => SpareCard.layoutElement.preferredWidth,
            (n) => SpareCard.layoutElement.preferredWidth = n,
            CardWidth, moveTime));

        // The slot leaving is at the far end from the one entering; the last visible slot is
        // Length - 2 because the final slot is SpareCard.
        var removeCard = bDirRight ? SelectCards[SelectCards.Length - 2] : SelectCards[0];
        seq.Join(removeCard.Scaler.DOScale(0, moveTime));
        seq.Join(DOTween.To(
            () => removeCard.layoutElement.preferredWidth,
            (n) => removeCard.layoutElement.preferredWidth = n,
            0, moveTime));

        // Once the animation ends, every visible slot is rebound to its real position and reset to
        // full size, and SpareCard is hidden again.
        seq.AppendCallback(() =>
        {
            for (int i = 0; i < SelectCards.Length - 1; i++)
            {
                if (i + pageNum < allCardIds.Count)
                {
                    SelectCards[i].layoutElement.gameObject.SetActive(true);
                    int cardIndex = i + pageNum;
                    // Slots are reused for different cards, so checks are restored from
                    // selectedIndexis.
                    SelectCards[i].SetCard(cardIndex, allCardIds[cardIndex], selectedIndexis.Contains(cardIndex));
                    SelectCards[i].Scaler.localScale = Vector3.one * 100;
                    SelectCards[i].layoutElement.preferredWidth = CardWidth;
                }
                else
                {
                    SelectCards[i].layoutElement.gameObject.SetActive(false);
                }
            }
            SpareCard.layoutElement.preferredWidth = 0;
            SpareCard.Scaler.transform.localScale = Vector3.zero;
        });
        seq.AppendCallback(() => RightButton.interactable = true);
        seq.AppendCallback(() => LeftButton.interactable = true);
        seq.AppendCallback(() => bServerWaiting = false);
    }

    public void OpenChoices(string[] texts, int may, int must, int powerID)
    {
        // カード選択画面オープン
        BattleController.Instance.IsCardSelectorOpened = true;
        bDice = true;

        Title.text = ConstPhrase.ChoicesSelectTitle;
        // Gesture shutdown is queued through BattleController.AddFunc; Open does not queue it.
        BattleController.Instance.AddFunc(() => { InputGestureManager.Instance.AllOff("CardSelector:Open"); });
        this.may = may;
        this.must = must;
        selectedCount = 0;

        Caption.text = ConstPhrase.GetSelectPhrase(powerID, may, must);

        // Cleared before InitChoices, whose preselect request holds the lock until its reply.
        bServerWaiting = false;
        InitChoices(texts);

        UpDownButton.sprite = DownButtonSprite;
        bUp = true;
        // A near-instant move snaps the panel to the raised position on every open.
        transform.DOLocalMoveY(UpPos, 0.01f);

        // パネル表示
        gameObject.SetActive(true);
        // Opens by scaling Y up to 1, the reverse of Close.
        transform.DOScaleY(1, 0.2f);

    }

    public void OpenChoiceDice(int[] colors, int may, int must, int powerID)
    {
        // color selection scene
        BattleController.Instance.IsCardSelectorOpened = true;
        bDice = true;

        Title.text = ConstPhrase.DiceColorSelectTitle;
        BattleController.Instance.AddFunc(() => { InputGestureManager.Instance.AllOff("CardSelector:Open"); });
        this.may = may;
        this.must = must;
        selectedCount = 0;

        Caption.text = ConstPhrase.GetSelectPhrase(powerID, may, must);

        InitDice(colors);

        UpDownButton.sprite = DownButtonSprite;
        bUp = true;
        transform.DOLocalMoveY(UpPos, 0.01f);

        bServerWaiting = false;

        // パネル表示
        gameObject.SetActive(true);
        transform.DOScaleY(1, 0.2f);
    }

    public void Open(int[] ids, int may, int must, int powerID)
    {
        // カード選択画面オープン
        BattleController.Instance.IsCardSelectorOpened = true;
        bDice = false;

        Title.text = ConstPhrase.CardSelectTitle;
        // A may of 0 lets the player pick up to every id; for example, 7 ids allow 7.
        this.may = may == 0 ? ids.Length : may;
        this.must = must;
        selectedCount = 0;

        Caption.text = ConstPhrase.GetSelectPhrase(powerID, may, must);

        Init(ids);

        UpDownButton.sprite = DownButtonSprite;
        bUp = true;
        transform.DOLocalMoveY(UpPos, 0.01f);

        bServerWaiting = false;

        // パネル表示
        gameObject.SetActive(true);
        transform.DOScaleY(1, 0.2f);

    }

    public Tween Close()
    {
        var seq = DOTween.Sequence();
        // IsCardSelectorOpened stays true until the shrink finishes and the panel is deactivated.
        seq.Append(transform.DOScaleY(0, 0.2f).OnComplete(() =>
        {
            gameObject.SetActive(false);
            BattleController.Instance.IsCardSelectorOpened = false;
        }));
        return seq;
    }

    public void OnUpDownButton()
    {
        if (bServerWaiting) return;

        // The sprite shows the next action, so after lowering the panel it shows the up sprite.
        UpDownButton.sprite = bUp ? UpButtonSprite : DownButtonSprite;
        transform.DOLocalMoveY(bUp ? DownPos : UpPos, 0.1f);
        bUp = !bUp;
        // Gestures are on only while the panel is lowered.
        if (bUp)
            InputGestureManager.Instance.AllOff();
        else
            InputGestureManager.Instance.AllOn();
        Sound.PlaySe(Sound.SE.Select1);
    }

    public void OnLeftButton()
    {
        if (bServerWaiting) return;

        --pageNum;
        // Reaching 0 or pageMax hides the matching arrow, and the opposite arrow is shown again.
        if (pageNum == 0) LeftButton.gameObject.SetActive(false);
        RightButton.gameObject.SetActive(true);
        MovePage(true);
        Sound.PlaySe(Sound.SE.CardDealShort1);
    }

    public void OnRightButton()
    {
        if (bServerWaiting) return;

        ++pageNum;
        if (pageNum == pageMax) RightButton.gameObject.SetActive(false);
        LeftButton.gameObject.SetActive(true);
        MovePage(false);
        Sound.PlaySe(Sound.SE.CardDealShort1);
    }

    // カード番号
    public void OnSelectButton(int idx)
    {
        if (bServerWaiting) return;

        Sound.PlaySe(Sound.SE.Select1);

        // A tap on a checked slot clears it. When exactly one pick is both required and allowed
        // and it is already made, the old pick is swapped for the new one. Otherwise a pick is
        // requested only while below may, so taps beyond may do nothing.
        if (SelectCards[idx].Selected)
        {
            ClearCardCheck(SelectCards[idx].ID, SelectCards[idx].idx);
        }
        else if (must == 1 && may == 1 && selectedCount == must)
        {
            // selectedIndexis[0] is the only confirmed pick. The clear is sent first, then the
            // select, and each reply arrives on its own.
            ClearCardCheck(allCardIds[selectedIndexis[0]], selectedIndexis[0]);
            SelectCardCheck(SelectCards[idx].ID, SelectCards[idx].idx);
        }
        else if (selectedCount < may)
        {
            SelectCardCheck(SelectCards[idx].ID, SelectCards[idx].idx);
        }
    }

    public void OnOKButton()
    {
        if (bServerWaiting) return;

        Sound.PlaySe(Sound.SE.Select4);

        if (bDice)
        {
            BattleController.Instance.FinishTmpSelectChoice();
        }
        else
        {
            BattleController.Instance.FinishTmpSelectCard();
        }
        // Stays locked until FinishTmpAction closes the panel.
        bServerWaiting = true;
    }

    public void StartSelectCard(int[] card_id, int mayNum, int mustNum, int powerID)
    {
        Open(card_id, mayNum, mustNum, powerID);
    }

    public void StartSelectDice(int[] colors, int mayNum, int mustNum,int powerID)
    {
        OpenChoiceDice(colors, mayNum, mustNum, powerID);
    }

    public void StartSelectChoicese(string[] texts, int mayNum, int mustNum,int powerID)
    {
        OpenChoices(texts, mayNum, mustNum, powerID);
    }

    public void SelectCardCheck(int cardID, int idx)
    {
        if (bDice)
        {
            BattleController.Instance.SelectSelectChoice(cardID);
        }
        else
        {
            BattleController.Instance.SelectTmpCard(cardID, idx);
        }
        // Stays locked until SelectTmpCardSuccess or SelectTmpCardFailure arrives.
        bServerWaiting = true;
    }

    public void ClearCardCheck(int cardID, int idx)
    {
        if (bDice)
        {
            BattleController.Instance.ClearSelectChoice(cardID);
        }
        else
        {
            BattleController.Instance.ClearTmpCard(cardID, idx);
        }
        bServerWaiting = true;
    }

    public void SelectTmpCardSuccess(int cardID, int index)
    {
        if (bDice)
        {
            // For choices and dice, the value in the reply is turned into its position in
            // allCardIds.
            index = allCardIds.IndexOf(index);
        }
        selectedIndexis.Add(index);
        // Turns a list position into a slot index; for example, position 6 at pageNum 3 is slot 3.
        // Outside the row, only selectedIndexis changes.
        index -= pageNum;
        if (0 <= index && index < SelectCards.Length)
        {
            // Select toggles the check and moves selectedCount by one.
            SelectCards[index].Select();
        }

        bServerWaiting = false;
    }

    public void SelectTmpCardFailure(int cardID, int index)
    {
        // Nothing changed locally before the request, so a failure only releases the lock.
        bServerWaiting = false;
    }

    public void ClearTmpCardSuccess(int cardID, int index)
    {
        if (bDice)
        {
            index = allCardIds.IndexOf(index);
        }
        selectedIndexis.Remove(index);
        index -= pageNum;
        if (0 <= index && index < SelectCards.Length)
        {
            // Select on a checked slot unchecks it and decrements selectedCount.
            SelectCards[index].Select();
        }
        else
        {
            // A position paged off the row (the one a swap clears) has no slot to uncheck.
            AddSelect(-1);
        }

        bServerWaiting = false;
    }

    public void ClearTmpCardFailure(int cardID, int index)
    {
        bServerWaiting = false;
    }

    public Tween FinishTmpAction()
    {
        bServerWaiting = false;
        return Close();
    }
}

[System.Serializable]
public class SelectCard
{
    private CardSelector parent;

    public int ID;
    public int idx;
    public bool Selected;

    public LayoutElement layoutElement;
    public RectTransform Scaler;
    private Card card;

    public SpriteRenderer Check;

    public void Select()
    {
        // IsAddSelect receives !Selected, so unchecking always passes and checking needs room
        // under may.
        if (parent.IsAddSelect(!Selected))
        {
            Selected = !Selected;
            Check.sprite = Selected ? parent.CheckSprite : parent.NonCheckSprite;
            parent.AddSelect(Selected ? 1 : -1);
        }
    }

    public void SetParent(CardSelector p)
    {
        parent = p;
        // Takes a pooled card and reparents it under Scaler without keeping its world position. It
        // then restores the card's original local scale and gives it a fixed rotation.
        card = CardPoolManager.Instance.GetFreeCard();
        var scale = card.transform.localScale;
        card.gameObject.SetLayer(LayerMask.NameToLayer("UI"));
        card.Holder = Card.CardHolder.Select;
        card.TouchMode = Card.CardTouchMode.Ignore;
        card.transform.SetParent(Scaler, false);
        card.transform.localScale = scale;
        card.transform.localEulerAngles = new Vector3(90, 180, 0);
        card.SetShowParamSelect();
    }

    public void SetCard(int index, int id, bool check)
    {
        idx = index;
        ID = id;
        card.SetCard(id);
        card.SetShowParamSelect();
        card.gameObject.SetActive(true);
        // The check state is set directly rather than toggled, so selectedCount is left alone.
        Selected = check;
        Check.sprite = Selected ? parent.CheckSprite : parent.NonCheckSprite;
    }

    public void SetDice(int index, int id, bool check)
    {
        idx = index;
        ID = id;
        // Dice and choice slots hide the card; only ID, idx and the check sprite carry state.
        card.gameObject.SetActive(false);
        Selected = check;
        Check.sprite = Selected ? parent.CheckSprite : parent.NonCheckSprite;
    }
}
