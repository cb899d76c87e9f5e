/*
 * Shows one dialog panel with a title, a message and either a single OK button or a Yes/No pair.
 * It remembers the actions for the open dialog, and when a button is pressed it hides the panel
 * and runs the matching action. Awake makes the latest Alerter the static Instance, which stays
 * null until one has woken.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 警告ダイアログ。
/// Show opens the panel; the button pressed closes it and runs that button's action.
/// </summary>
public class Alerter : MonoBehaviour
{
    public enum Buttons
    {
        OK,
        YesNo,
    }

    private static Alerter instance;

    public GameObject Panel;
    public Text Title;
    public Text Message;
    public Button OkButton;
    public Button YesButton;
    public Button NoButton;

    private Action yesAction;
    private Action noAction;

    public static Alerter Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void Show(string message, Action action)
    {
        // The one-button form leaves the title empty and has no action for No.
        Show(string.Empty, message, Buttons.OK, action, null);
    }

    public void Show(string title, string message, Buttons buttons, Action yes, Action no)
    {
        Debug.Log("Alerter:" + title + " " + message);
        Title.text = title;
        Message.text = message;
        yesAction = yes;
        noAction = no;
        OkButton.gameObject.SetActive(buttons == Buttons.OK);
        YesButton.gameObject.SetActive(buttons == Buttons.YesNo);
        NoButton.gameObject.SetActive(buttons == Buttons.YesNo);
        Panel.SetActive(true);
    }

    /// <summary>
    /// OKボタンとYesボタン
    /// </summary>
    public void OnYes()
    {
        Close(yesAction);
    }

    public void OnNo()
    {
        Close(noAction);
    }

    private void Close(Action action)
    {
        // Both actions are cleared before the chosen one runs, so a Show called from inside that
        // action keeps its own new actions.
        Panel.SetActive(false);
        yesAction = null;
        noAction = null;
        if (action != null)
        {
            action();
        }
    }
}
