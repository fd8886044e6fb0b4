/*
 * Sound effects the popups play through MusicHandler_Twilight; each value indexes the handler's
 * wired audio sources.
 */
public enum SoundEffects
{
    OpenTray = 0,
    Coup,
    COUP_SUCCESS,
    COUP_FAIL,
    Realignment,
    DieRollSuccess,
    DieRollFailure,
    SpaceRace,
    WarCard,
    WarSuccess,
    WarFailure,
    EndTurn,
    DefconChange,
    SpaceDetails,
    TurnMenu
}
