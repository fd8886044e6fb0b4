/*
 * The popups the PopupManager holds, one entry per popup class; NONE means no popup is open.
 */
public enum EPopups
{
    NONE = 0,
    BIDDING,
    COUP,
    CRISIS,
    DEFCON,
    DIE_ROLL,
    REALIGNMENT,
    SCORING,
    SPACE_RACE,
    TRAP,
    WAR,
    YES_NO,
    ANNOUNCE_DEFCON,
    ANNOUNCE_END_TURN,
    ANNOUNCE_HEADLINE,
    ANNOUNCE_RESHUFFLE,
    ANNOUNCE_ROUND,
    ANNOUNCE_TURN,
    DETAILS_DEFCON,
    DETAILS_FINAL_SCORING,
    DETAILS_GAME_OVER,
    DETAILS_ONLINE_PLAYER_RATING,
    DETAILS_SPACE_RACE,
    DETAILS_TURN_TRACK
}
