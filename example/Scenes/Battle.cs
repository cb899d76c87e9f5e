using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// The battle (and the tutorial): BattleController with the board view "Entrants", the
    /// selection panel, the dice counts and the pool of cards and damage numbers, and the objects
    /// TutorialServer finds: "BattleUICanvas", "skipbtn", "Deck1".."Deck3", "TalkChara".
    /// </summary>
    static void BuildBattle()
    {
        var canvas = new GameObject("BattleUICanvas");

        var entrantUIs = new CanvasGroup[4];
        for (int i = 0; i < entrantUIs.Length; i++)
        {
            entrantUIs[i] = BattleChild(canvas.transform, "EntrantUI" + i).AddComponent<CanvasGroup>();
            BattleChild(entrantUIs[i].transform, "AI").SetActive(false);
        }
        var entrants = new GameObject("Entrants").AddComponent<EntrantManager>();
        BattleSet(entrants, "entrantUIs", entrantUIs);
        BattleSet(entrants, "turnEndButton", BattleChild(canvas.transform, "TurnEndButton").AddComponent<Button>().transform);

        BattleChild(canvas.transform, "skipbtn").AddComponent<Button>();
        for (int i = 1; i <= 3; i++)
        {
            BattleChild(canvas.transform, "Deck" + i).AddComponent<Button>();
        }

        var talk = BattleChild(canvas.transform, "TalkChara").AddComponent<CharaTalk>();
        BattleSet(talk, "canvasGroup", talk.gameObject.AddComponent<CanvasGroup>());
        BattleSet(talk, "charaName", BattleChild(talk.transform, "Name").AddComponent<Text>());
        BattleSet(talk, "message", BattleChild(talk.transform, "Message").AddComponent<Text>());

        // the templates the pool clones
        var prefabs = new GameObject("BattlePrefabs");
        prefabs.SetActive(false);
        var damage = BattleChild(prefabs.transform, "DamageNum").AddComponent<DamageNum>();
        BattleSet(damage, "num", BattleChild(damage.transform, "Num").AddComponent<Text>());
        var pool = BattleChild(canvas.transform, "CardPool").AddComponent<CardPoolManager>();
        BattleSet(pool, "cardPrefab", BattleChild(prefabs.transform, "Card").AddComponent<Card>());
        BattleSet(pool, "damagePrefab", damage);

        var selector = BuildCardSelector(canvas.transform);

        var counts = BattleChild(canvas.transform, "DiceCountInfo").AddComponent<DiceCountInfo>();
        BattleSet(counts, "canvasGroup", counts.gameObject.AddComponent<CanvasGroup>());
        var colors = new DiceCount[5];
        for (int i = 0; i < colors.Length; i++)
        {
            var color = BattleChild(counts.transform, "Color" + (i + 1));
            colors[i] = new DiceCount();
            colors[i].Text = BattleChild(color.transform, "Count").AddComponent<TextMeshProUGUI>();
            colors[i].Dice = BattleChild(color.transform, "Dice").AddComponent<Image>();
            BattleSet(colors[i], "dice", colors[i].Dice.gameObject);
        }
        BattleSet(counts, "diceContInfos", colors);

        var controller = new GameObject("BattleController").AddComponent<BattleController>();
        BattleSet(controller, "cardSelector", selector);
        BattleSet(controller, "diceCountInfo", counts);
        BattleSet(controller, "uiEffectCamera", BattleChild(controller.transform, "UIEffectCamera").AddComponent<Camera>());
        BattleSet(controller, "entrantManager", entrants);
        var cardEffect = BattleChild(controller.transform, "TutorialCardEffect");
        cardEffect.SetActive(false);
        BattleSet(controller, "tutorialCardEffect", cardEffect.transform);
        var markEffect = BattleChild(controller.transform, "TutorialMarkEffect");
        markEffect.SetActive(false);
        BattleSet(controller, "tutorialMarkEffect", markEffect.transform);
    }

    /// <summary>
    /// Six slots "Slot0".."Slot5" (the last one slides in while paging), each with its "Check".
    /// </summary>
    static CardSelector BuildCardSelector(Transform canvas)
    {
        var selector = BattleChild(canvas, "CardSelector").AddComponent<CardSelector>();
        foreach (string text in new[] { "Title", "Caption", "Counter" })
        {
            BattleSet(selector, text, BattleChild(selector.transform, text).AddComponent<TextMeshProUGUI>());
        }
        var upDown = BattleChild(selector.transform, "UpDownButton");
        BattleSet(selector, "UpDownButton", upDown.AddComponent<Image>());
        upDown.AddComponent<Button>().onClick.AddListener(selector.OnUpDownButton);
        var left = BattleChild(selector.transform, "LeftButton").AddComponent<Button>();
        left.onClick.AddListener(selector.OnLeftButton);
        BattleSet(selector, "LeftButton", left);
        var right = BattleChild(selector.transform, "RightButton").AddComponent<Button>();
        right.onClick.AddListener(selector.OnRightButton);
        BattleSet(selector, "RightButton", right);
        var ok = BattleChild(selector.transform, "OKButton").AddComponent<Button>();
        ok.onClick.AddListener(selector.OnOKButton);
        BattleSet(selector, "OKButton", ok);

        var slots = new SelectCard[6];
        for (int i = 0; i < slots.Length; i++)
        {
            int idx = i;
            var slot = BattleChild(selector.transform, "Slot" + i);
            slot.AddComponent<Button>().onClick.AddListener(() => selector.OnSelectButton(idx));
            slots[i] = new SelectCard();
            slots[i].layoutElement = slot.AddComponent<LayoutElement>();
            slots[i].Scaler = BattleChild(slot.transform, "Scaler").AddComponent<RectTransform>();
            slots[i].Check = BattleChild(slot.transform, "Check").AddComponent<SpriteRenderer>();
        }
        BattleSet(selector, "SelectCards", slots);

        var choices = new GameObject[2];
        var choiceTexts = new TextMeshProUGUI[2];
        for (int i = 0; i < choices.Length; i++)
        {
            choices[i] = BattleChild(selector.transform, "Choice" + i);
            choiceTexts[i] = choices[i].AddComponent<TextMeshProUGUI>();
        }
        BattleSet(selector, "ChoicesObj", choices);
        BattleSet(selector, "ChoicesText", choiceTexts);
        var dice = new Image[5];
        for (int i = 0; i < dice.Length; i++)
        {
            dice[i] = BattleChild(selector.transform, "Dice" + i).AddComponent<Image>();
        }
        BattleSet(selector, "DiceImages", dice);
        BattleSet(selector, "DontTouch", BattleChild(selector.transform, "DontTouch"));
        return selector;
    }

    static GameObject BattleChild(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>Sets a serialized field the way the inspector does.</summary>
    static void BattleSet(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
