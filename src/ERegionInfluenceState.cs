/*
 * A superpower's standing in a scored region; 0 means no presence.
 */
public enum ERegionInfluenceState
{
    ERIT_PRESENCE = 1,
    ERIT_DOMINATED = 2,
    ERIT_CONTROLLED = 3
}
