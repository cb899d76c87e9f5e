/*
 * Builds the battle scene in code: a canvas with four entrant panels, a turn-end button, the
 * tutorial buttons and talk window, a card pool whose card and damage-number templates sit under
 * an inactive holder, the card selector and five dice counters, and last a BattleController that
 * is handed the selector, the counters, the entrant manager, an effect camera and two hidden
 * tutorial effects. Boot.Child makes a named child under a transform, and Boot.Set receives each
 * built piece with a string naming where it goes. BuildCardSelector wires each selector button's
 * click to its handler and returns the selector for the controller.
 */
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

        // Panels are named EntrantUI0 to EntrantUI3 after their index, and each starts with its AI
        // child hidden.
        var entrantUIs = new CanvasGroup[4];
        for (int i = 0; i < entrantUIs.Length; i++)
        {
            entrantUIs[i] = Boot.Child(canvas.transform, "EntrantUI" + i).AddComponent<CanvasGroup>();
            Boot.Child(entrantUIs[i].transform, "AI").SetActive(false);
        }
        var entrants = new GameObject("Entrants").AddComponent<EntrantManager>();
        Boot.Set(entrants, "entrantUIs", entrantUIs);
        // The turn-end button is given to the entrant manager as its Transform, not as the Button
        // component.
        Boot.Set(entrants, "turnEndButton", Boot.Child(canvas.transform, "TurnEndButton").AddComponent<Button>().transform);

        Boot.Child(canvas.transform, "skipbtn").AddComponent<Button>();
        // Deck buttons are numbered from 1, so this loop runs from 1 to 3 rather than from 0.
        for (int i = 1; i <= 3; i++)
        {
            Boot.Child(canvas.transform, "Deck" + i).AddComponent<Button>();
        }

        var talk = Boot.Child(canvas.transform, "TalkChara").AddComponent<CharaTalk>();
        Boot.Set(talk, "canvasGroup", talk.gameObject.AddComponent<CanvasGroup>());
        Boot.Set(talk, "charaName", Boot.Child(talk.transform, "Name").AddComponent<Text>());
        Boot.Set(talk, "message", Boot.Child(talk.transform, "Message").AddComponent<Text>());

        // the templates the pool clones
        var prefabs = new GameObject("BattlePrefabs");
        // Deactivating the holder leaves every template under it inactive in the hierarchy, so the
        // templates themselves are never shown.
        prefabs.SetActive(false);
        var damage = Boot.Child(prefabs.transform, "DamageNum").AddComponent<DamageNum>();
        Boot.Set(damage, "num", Boot.Child(damage.transform, "Num").AddComponent<Text>());
        // The pool itself lives on the canvas, while both templates it receives sit under the
        // inactive holder.
        var pool = Boot.Child(canvas.transform, "CardPool").AddComponent<CardPoolManager>();
        Boot.Set(pool, "cardPrefab", Boot.Child(prefabs.transform, "Card").AddComponent<Card>());
        Boot.Set(pool, "damagePrefab", damage);

        var selector = BuildCardSelector(canvas.transform);

        var counts = Boot.Child(canvas.transform, "DiceCountInfo").AddComponent<DiceCountInfo>();
        Boot.Set(counts, "canvasGroup", counts.gameObject.AddComponent<CanvasGroup>());
        // Array slot i is wired to the child named Color(i+1), so colors[0] is Color1 and
        // colors[4] is Color5.
        var colors = new DiceCount[5];
        for (int i = 0; i < colors.Length; i++)
        {
            var color = Boot.Child(counts.transform, "Color" + (i + 1));
            colors[i] = new DiceCount();
            colors[i].Text = Boot.Child(color.transform, "Count").AddComponent<TextMeshProUGUI>();
            colors[i].Dice = Boot.Child(color.transform, "Dice").AddComponent<Image>();
            // The Dice image's GameObject is also given separately as "dice", alongside the Image
            // already stored on the DiceCount.
            Boot.Set(colors[i], "dice", colors[i].Dice.gameObject);
        }
        Boot.Set(counts, "diceContInfos", colors);

        // The controller is made last because it is handed the selector, the counters and the
        // entrant manager built above.
        var controller = new GameObject("BattleController").AddComponent<BattleController>();
        Boot.Set(controller, "cardSelector", selector);
        Boot.Set(controller, "diceCountInfo", counts);
        Boot.Set(controller, "uiEffectCamera", Boot.Child(controller.transform, "UIEffectCamera").AddComponent<Camera>());
        Boot.Set(controller, "entrantManager", entrants);
        var cardEffect = Boot.Child(controller.transform, "TutorialCardEffect");
        // Both tutorial effects start hidden, and the controller receives their Transforms.
        cardEffect.SetActive(false);
        Boot.Set(controller, "tutorialCardEffect", cardEffect.transform);
        var markEffect = Boot.Child(controller.transform, "TutorialMarkEffect");
        markEffect.SetActive(false);
        Boot.Set(controller, "tutorialMarkEffect", markEffect.transform);
    }

    /// <summary>
    /// Six slots "Slot0".."Slot5" (the last one slides in while paging), each with its "Check".
    /// </summary>
    static CardSelector BuildCardSelector(Transform canvas)
    {
        var selector = Boot.Child(canvas, "CardSelector").AddComponent<CardSelector>();
        foreach (string text in new[] { "Title", "Caption", "Counter" })
        {
            // Each of these strings is both the child's name and the name given to Boot.Set for
            // its text component.
            Boot.Set(selector, text, Boot.Child(selector.transform, text).AddComponent<TextMeshProUGUI>());
        }
        var upDown = Boot.Child(selector.transform, "UpDownButton");
        // The up/down control is stored by its Image, while its clicks go to OnUpDownButton
        // through a separate Button on the same object.
        Boot.Set(selector, "UpDownButton", upDown.AddComponent<Image>());
        upDown.AddComponent<Button>().onClick.AddListener(selector.OnUpDownButton);
        var left = Boot.Child(selector.transform, "LeftButton").AddComponent<Button>();
        left.onClick.AddListener(selector.OnLeftButton);
        Boot.Set(selector, "LeftButton", left);
        var right = Boot.Child(selector.transform, "RightButton").AddComponent<Button>();
        right.onClick.AddListener(selector.OnRightButton);
        Boot.Set(selector, "RightButton", right);
        var ok = Boot.Child(selector.transform, "OKButton").AddComponent<Button>();
        ok.onClick.AddListener(selector.OnOKButton);
        Boot.Set(selector, "OKButton", ok);

        var slots = new SelectCard[6];
        for (int i = 0; i < slots.Length; i++)
        {
            // A fresh copy is needed on each pass because a for loop's variable is shared by all
            // the lambdas; without it, every slot would call OnSelectButton(6).
            int idx = i;
            var slot = Boot.Child(selector.transform, "Slot" + i);
            slot.AddComponent<Button>().onClick.AddListener(() => selector.OnSelectButton(idx));
            slots[i] = new SelectCard();
            slots[i].layoutElement = slot.AddComponent<LayoutElement>();
            slots[i].Scaler = Boot.Child(slot.transform, "Scaler").AddComponent<RectTransform>();
            slots[i].Check = Boot.Child(slot.transform, "Check").AddComponent<SpriteRenderer>();
        }
        Boot.Set(selector, "SelectCards", slots);

        var choices = new GameObject[2];
        var choiceTexts = new TextMeshProUGUI[2];
        for (int i = 0; i < choices.Length; i++)
        {
            choices[i] = Boot.Child(selector.transform, "Choice" + i);
            choiceTexts[i] = choices[i].AddComponent<TextMeshProUGUI>();
        }
        Boot.Set(selector, "ChoicesObj", choices);
        Boot.Set(selector, "ChoicesText", choiceTexts);
        // Dice images are numbered from zero, as Dice0 to Dice4, unlike the Color1 to Color5
        // counters.
        var dice = new Image[5];
        for (int i = 0; i < dice.Length; i++)
        {
            dice[i] = Boot.Child(selector.transform, "Dice" + i).AddComponent<Image>();
        }
        Boot.Set(selector, "DiceImages", dice);
        Boot.Set(selector, "DontTouch", Boot.Child(selector.transform, "DontTouch"));
        return selector;
    }
}
