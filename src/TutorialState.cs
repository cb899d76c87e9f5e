using System;
using System.Collections.Generic;

/// <summary>
/// The tutorial's script: the phases in the order they are played, and the handlers each phase
/// runs when it is entered. Handlers may move the script on from inside (NextPhase is re-entered),
/// and WaitTap comes back after each of the first five info panels, so the order is the explicit
/// list below, not the enum's.
/// </summary>
public class TutorialState
{
    /// <summary>
    /// TutorialServer prices the supply card as 38 - phase on the turn-2 crystal drops and as
    /// 82 - phase on the turn-4 ones, so Turn2DropCrystal1..2 are 37..38 and Turn4DropCrystal1..4
    /// are 79..82: each drop takes the price one down, to 0 on the last.
    /// </summary>
    public enum Phase
    {
        Ready,
        Turn1Talk1, Turn1PopTable, Turn1Talk2, Turn1Talk2_, Turn1Talk2__, Turn1Dice, Turn1Talk3, Turn1DrawHand, Turn1Talk4,
        Turn1DropCrystal1, Turn1DropCrystal2, Turn1DropCrystal3, Turn1Talk5, Turn1DropKnife1, Turn1DropKnife2, Turn1Talk6,
        Turn1PushEndTurn, Turn1Talk7, Turn1Talk8, Turn1Talk9, Turn1LongSwordPurchase, Turn1MonsterBattle, Turn1Finish,

        Turn2Talk1 = 32, Turn2Dice, Turn2Talk2, Turn2Draw, Turn2Talk3, Turn2DropCrystal1, Turn2DropCrystal2, Turn2ItemGet,
        Turn2Talk4, Turn2DropLongSword, Turn2DropKnife1, Turn2Talk5, Turn2DropKnife2, Turn2Talk6, Turn2PushEndTurn,
        Turn2MonsterBattle, Turn2Talk7, Turn2Talk7_, Turn2Finish,

        Turn3Talk1, Turn3PoPAI, Turn3Talk2, Turn3Talk2_, Turn3Talk3, Turn3DropBash, Turn3Talk4, Turn3DropPoison, Turn3Talk5,
        Turn3DropRump1, Turn3DropRump2, Turn3DropRump3, Turn3DropRump4, Turn3Talk6, Turn3PushEndTurn, Turn3Talk7,
        Turn3PurchaseBoth, Turn3Talk8, Turn3LongSwordPurchase, Turn3Talk9, Turn3MonsterBattle, Turn3Talk10, Turn3Finish,

        Turn4Talk1 = 78, Turn4DropCrystal1, Turn4DropCrystal2, Turn4DropCrystal3, Turn4DropCrystal4, Turn4ItemGet, Turn4Talk2,
        Turn4PushEndTurn, Turn4Finish,

        Turn5Talk1, Turn5DropT, Turn5Talk2, Turn5DropBash, Turn5Talk3, Turn5DropLongSword, Turn5DropKnife1, Turn5DropKnife2,
        Turn5Talk4, Turn5PushEndTurn, Turn5MonsterBattle, Turn5Talk5, Turn5Finish, Turn5Talk6, Turn5Talk6_, Turn5Talk6__,
        End,

        ShowInfo1, ShowInfo2, ShowInfo3, ShowInfo4, ShowInfo5, ShowInfo6,
        HideInfo1, HideInfo2, HideInfo3, HideInfo4, HideInfo5, HideInfo6,
        WaitTap, WaitDeckSelect,
    }

    /// <summary>
    /// Turn 4 ends without the end-turn button (its talk leaves input off), so Turn4PushEndTurn is
    /// not played.
    /// </summary>
    static readonly Phase[] script =
    {
        Phase.ShowInfo1, Phase.WaitTap, Phase.HideInfo1,
        Phase.ShowInfo2, Phase.WaitTap, Phase.HideInfo2,
        Phase.ShowInfo3, Phase.WaitTap, Phase.HideInfo3,
        Phase.ShowInfo4, Phase.WaitTap, Phase.HideInfo4,
        Phase.ShowInfo5, Phase.WaitTap, Phase.HideInfo5,
        Phase.ShowInfo6, Phase.WaitDeckSelect, Phase.HideInfo6,
        Phase.Ready,

        Phase.Turn1Talk1, Phase.Turn1PopTable, Phase.Turn1Talk2, Phase.Turn1Talk2_, Phase.Turn1Talk2__, Phase.Turn1Dice,
        Phase.Turn1Talk3, Phase.Turn1DrawHand, Phase.Turn1Talk4, Phase.Turn1DropCrystal1, Phase.Turn1DropCrystal2,
        Phase.Turn1DropCrystal3, Phase.Turn1Talk5, Phase.Turn1DropKnife1, Phase.Turn1DropKnife2, Phase.Turn1Talk6,
        Phase.Turn1PushEndTurn, Phase.Turn1Talk7, Phase.Turn1Talk8, Phase.Turn1Talk9, Phase.Turn1LongSwordPurchase,
        Phase.Turn1MonsterBattle, Phase.Turn1Finish,

        Phase.Turn2Talk1, Phase.Turn2Dice, Phase.Turn2Talk2, Phase.Turn2Draw, Phase.Turn2Talk3, Phase.Turn2DropCrystal1,
        Phase.Turn2DropCrystal2, Phase.Turn2ItemGet, Phase.Turn2Talk4, Phase.Turn2DropLongSword, Phase.Turn2DropKnife1,
        Phase.Turn2Talk5, Phase.Turn2DropKnife2, Phase.Turn2Talk6, Phase.Turn2PushEndTurn, Phase.Turn2MonsterBattle,
        Phase.Turn2Talk7, Phase.Turn2Talk7_, Phase.Turn2Finish,

        Phase.Turn3Talk1, Phase.Turn3PoPAI, Phase.Turn3Talk2, Phase.Turn3Talk2_, Phase.Turn3Talk3, Phase.Turn3DropBash,
        Phase.Turn3Talk4, Phase.Turn3DropPoison, Phase.Turn3Talk5, Phase.Turn3DropRump1, Phase.Turn3DropRump2,
        Phase.Turn3DropRump3, Phase.Turn3DropRump4, Phase.Turn3Talk6, Phase.Turn3PushEndTurn, Phase.Turn3Talk7,
        Phase.Turn3PurchaseBoth, Phase.Turn3Talk8, Phase.Turn3LongSwordPurchase, Phase.Turn3Talk9,
        Phase.Turn3MonsterBattle, Phase.Turn3Talk10, Phase.Turn3Finish,

        Phase.Turn4Talk1, Phase.Turn4DropCrystal1, Phase.Turn4DropCrystal2, Phase.Turn4DropCrystal3,
        Phase.Turn4DropCrystal4, Phase.Turn4ItemGet, Phase.Turn4Talk2, Phase.Turn4Finish,

        Phase.Turn5Talk1, Phase.Turn5DropT, Phase.Turn5Talk2, Phase.Turn5DropBash, Phase.Turn5Talk3,
        Phase.Turn5DropLongSword, Phase.Turn5DropKnife1, Phase.Turn5DropKnife2, Phase.Turn5Talk4, Phase.Turn5PushEndTurn,
        Phase.Turn5MonsterBattle, Phase.Turn5Talk5, Phase.Turn5Finish, Phase.Turn5Talk6, Phase.Turn5Talk6_,
        Phase.Turn5Talk6__,

        Phase.End,
    };

    readonly Dictionary<Phase, List<Action>> commands = new Dictionary<Phase, List<Action>>();

    /// <summary>
    /// Place in the script; -1 before the first NextPhase.
    /// </summary>
    int position = -1;

    public Phase phase
    {
        get { return script[Math.Max(position, 0)]; }
    }

    /// <summary>
    /// Handlers of one phase run in the order they were added.
    /// </summary>
    public void AddCommand(Phase phase, Action handler)
    {
        if (!commands.ContainsKey(phase))
        {
            commands[phase] = new List<Action>();
        }
        commands[phase].Add(handler);
    }

    /// <summary>
    /// Moves to the next phase of the script; past End it stays at End.
    /// </summary>
    public void NextPhase(bool runCommands)
    {
        if (position + 1 < script.Length)
        {
            Enter(position + 1, runCommands);
        }
    }

    public void GotoPhase(Phase phase, bool runCommands)
    {
        Enter(Array.IndexOf(script, phase), runCommands);
    }

    /// <summary>
    /// The handler list is copied first: a handler may move the script on before the phase's
    /// later handlers run, and those still run afterwards.
    /// </summary>
    void Enter(int newPosition, bool runCommands)
    {
        position = newPosition;
        List<Action> handlers;
        if (runCommands && commands.TryGetValue(script[position], out handlers))
        {
            foreach (Action handler in handlers.ToArray())
            {
                handler();
            }
        }
    }
}
