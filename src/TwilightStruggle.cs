/*
 * The game's root component, on the scene's "TwilightStruggle" object beside its TwilightCardManager,
 * AnimationManager and DragManager. It creates the game world, sets up the turn track popup when
 * the scene starts, and answers the local player questions from the native library.
 */
using UnityEngine;

public class TwilightStruggle : MonoBehaviour
{
    public GameWorld m_GameWorld;
    public MusicHandler_Twilight m_musicHandler;
    public AchievementManager m_achievementManager;
    public AnimationLocator m_LocalPlayerHandTray;
    public AnimationLocator m_ResolvingCardsTray;
    public bool m_bFinalScoring;

    public DetailsPopup_TurnTrack m_TurnTrackPopup;
    // The marker that carries a victory point change to the track.
    public MarkerVictoryPoints m_VictoryPointsMarker;
    public AnimationLocator m_VictoryPointsTrack;

    void Awake()
    {
        m_GameWorld = new GameWorld();
    }

    void Start()
    {
        m_TurnTrackPopup.Setup(this);
    }

    public int GetLocalPlayerIndex()
    {
        return TwilightLib.GetLocalPlayerIndex();
    }

    public int GetLocalPlayerInstanceID()
    {
        return GetLocalPlayerIndex();
    }

    public int GetLocalOpponentInstanceID()
    {
        int local = GetLocalPlayerIndex();
        return m_GameWorld.m_PlayerID[(int)EPlayer.USSR] == local ? m_GameWorld.m_PlayerID[(int)EPlayer.US] : m_GameWorld.m_PlayerID[(int)EPlayer.USSR];
    }

    public AnimationManager GetAnimationManager()
    {
        return GetComponent<AnimationManager>();
    }

    public DragManager GetDragManager()
    {
        return GetComponent<DragManager>();
    }

    /// <summary>
    /// Shows the signed change (positive for the USA) on the marker, starts it at fromObject and
    /// animates it to the victory point track.
    /// </summary>
    public void StartAnimationVictoryPoints(int victoryPoints, GameObject fromObject)
    {
        m_VictoryPointsMarker.SetVictoryPoints(victoryPoints);
        m_VictoryPointsMarker.transform.SetParent(fromObject.transform, false);
        m_VictoryPointsMarker.gameObject.SetActive(true);
        GetAnimationManager().StartAnimationToLocator(m_VictoryPointsMarker, m_VictoryPointsTrack, 0, null, 0.0f);
    }
}
