/*
 * How a game ended.
 */
public enum GameOverType
{
    VictoryPoints,
    EuropeControl,
    FinalScoring,
    DEFCON,
    HeldCards,
    CubanMissileCrisis,
    Wargames,
    Forfeit
}
