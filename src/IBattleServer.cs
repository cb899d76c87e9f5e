/// <summary>
/// What BattleServerSwitcher.Instance gives: the battle server online, TutorialServer in the
/// tutorial. Callers send the battle's moves through it and never ask which one it is.
/// </summary>
public interface IBattleServer
{
    bool IsLogin { get; }

    void Negotiation();
    void CsBattleStart(int roomId);
    void CsBattleOk();
    void CsEntrantOnCancelAction();
    void CsEntrantDropCardAction(int card_id, int card_index, int dist_type, int dist_index);
    void CsEntrantGetTableAction(int id, int index);
    void CsEntrantBattleTableAction(int id, int index);
    void CsEntrantGetSupplyAction(int id, int index);
    void CsEntrantSelectTmpCard(int id, int index);
    void CsEntrantClearTmpCard(int id, int index);
    void CsEntrantFinishTmpSelectCard();
    void CsEntrantSelectTmpDice(int id, int index);
    void CsEntrantClearTmpDice(int id, int index);
    void CsEntrantFinishTmpSelectDice();
    void CsEntrantSelectTmpChoice(int index);
    void CsEntrantClearTmpChoice(int index);
    void CsEntrantFinishTmpSelectChoice();
    void CsSetReady();
    void CsLogOut();
}
