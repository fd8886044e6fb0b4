/*
 * The game state the popups read: phasing player (1 USSR, 2 USA), DEFCON level, military
 * operations and player IDs per side (slot 0 USSR, slot 1 USA), turn, victory point track, game
 * parameters and the cards being resolved. m_LocalPlayerSuperpower is the local player's side.
 */
using System.Collections.Generic;

public class GameWorld
{
    public struct GameParameters
    {
        public uint additionalCardFlags;
    }

    public static EPlayer m_LocalPlayerSuperpower = EPlayer.USSR;

    public int m_PhasingPlayer;
    public int m_DefconLevel = 5;
    public int[] m_MilitaryOps = new int[2];
    public int[] m_PlayerID = new int[2];
    public int m_Turn;
    public int m_VPTrack;
    public GameParameters m_GameParameters;
    public List<ECard> m_ResolvingCards = new List<ECard>();

    /// <summary>
    /// The side whose player ID this is; an ID that is not the USA's counts as the USSR.
    /// </summary>
    public EPlayer GetSuperpowerFromPlayerID(int playerID)
    {
        return m_PlayerID[(int)EPlayer.US] == playerID ? EPlayer.US : EPlayer.USSR;
    }

    /// <summary>
    /// Takes the card off the cards being resolved.
    /// </summary>
    public void PopResolveCard(ECard card)
    {
        m_ResolvingCards.Remove(card);
    }
}
