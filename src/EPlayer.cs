/*
 * A superpower as an index: m_PlayerID[(int)EPlayer.X] is side X's player ID.
 */
public enum EPlayer
{
    USSR = 0,
    US = 1
}
