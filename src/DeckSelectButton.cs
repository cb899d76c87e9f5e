/*
 * Wires the Button on this object so that a click first stores this button's Index in
 * DeckSelectController.SelectedDeckIndex and then switches MainController to DeckEdit. If Index is
 * never set, -1 is stored.
 */
using UnityEngine;

/// <summary>
/// デッキ選択ボタン.
/// </summary>
public class DeckSelectButton : MonoBehaviour
{
    private int index = -1;
    public int Index { get { return index; } set { index = value; } }

    void Start()
    {
        var bt = this.transform.GetComponent<UnityEngine.UI.Button>();
        bt.onClick.AddListener(GoToEdit);
    }

    /// <summary>
    /// デッキ編集へ
    /// </summary>
    public void GoToEdit()
    {
        DeckSelectController.SelectedDeckIndex = index;
        MainController.Instance.SwitchState(MainController.SceneState.DeckEdit, true);
    }

}
