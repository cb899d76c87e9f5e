using UnityEngine;
using Unlight.Models;

/// <summary>
/// On the battle scene's "Entrants": builds the board view and binds it to the player's entrant
/// when the game is dealt.
/// </summary>
public class EntrantManager : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup[] entrantUIs;
    [SerializeField]
    private Transform turnEndButton;

    public Entrant Entrant { get; private set; }

    void Awake()
    {
        Entrant = new Entrant(transform, entrantUIs, turnEndButton);
    }

    void Start()
    {
        Game.Instance.Dealt += (sender, e) => Entrant.Bind(Game.Instance.PlayerEntrant());
    }
}
