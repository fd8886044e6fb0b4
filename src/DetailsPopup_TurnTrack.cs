/*
 * Lets the player browse the turns of the game and see the cards each superpower played in each
 * action round, alongside both names, the current turn and the draw, discard and removed pile
 * counts. Setup must run first: it stores the game object and creates the nine-slot card arrays
 * that ClearCards and DisplayTurn index. ActivatePopup shows the current turn through
 * UpdateDisplay, ChangeTurnDisplay switches to another turn, and DisplayTurn replaces the
 * temporary card objects with ones built from the native played-card data. m_currentTurn records
 * which turn is on screen so a repeated request does nothing, and closing resets it and destroys
 * the cards.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class DetailsPopup_TurnTrack : Popup_Base
{
    public const int k_maxDataSize = 256;

    /// <summary>
    /// One locator per action-round slot, indexed like the played-card arrays.
    /// </summary>
    public AnimationLocator[]   m_cardLocatorListUSSR;
    public AnimationLocator[]   m_cardLocatorListUSA;

    /// <summary>
    /// Faded for the seventh and eighth action rounds when the viewed turn had fewer rounds for
    /// that side.
    /// </summary>
    public CanvasGroup          m_USAAction7;
    public CanvasGroup          m_USAAction8;
    public CanvasGroup          m_USSRAction7;
    public CanvasGroup          m_USSRAction8;
    /// <summary>
    /// Alpha for an unused seventh or eighth round; a round that was played gets full opacity.
    /// </summary>
    public float                m_actionAlpha;

    public GameObject[]         m_currentTurnHighlights;
    public GameObject[]         m_selectedTurnHighlights;
    public Text                 m_playerNameUSSR;
    public Text                 m_playerNameUSA;
    public Text                 m_currentTurnText;
    public Text                 m_viewingTurnText;
    public Text                 m_drawPileCountText;
    public Text                 m_discardPileCountText;
    public Text                 m_removedPileCountText;

    [SerializeField] private GameObject m_ActionButton_Check;

    /// <summary>
    /// Temporary card objects now on screen, one per slot and null where none was placed; they are
    /// owned here and destroyed by ClearCards.
    /// </summary>
    private GameObject[]        m_playedCardsUSA;
    private GameObject[]        m_playedCardsUSSR;
    private TwilightStruggle    m_TS;
    
    /// <summary>
    /// Turn whose cards are on screen; -1 means none, which forces the next DisplayTurn to rebuild.
    /// </summary>
    private int                 m_currentTurn = -1;

    override public void ActivatePopup()
    {
        UpdateDisplay();
        ShowPopupButtons();
        SetActive(true);
    }

    override public void DismissPopup()
    {
        HidePopupButtons();
        SetActive(false);
    }

    public void HidePopupButtons()
    {
        if (m_ActionButton_Check != null)
            m_ActionButton_Check.SetActive(false);
    }

    public void ShowPopupButtons()
    {
        if (m_ActionButton_Check != null)
            m_ActionButton_Check.SetActive(true);
    }
    
    override public void OnActionButtonCheck()
    {
        m_PopupManager.SetPopup(EPopups.NONE);
    }
   
    /// <summary>
    /// Must run before any other method, since SetActive(false) below already calls ClearCards on
    /// the new slot arrays.
    /// </summary>
    public void Setup(TwilightStruggle ts)
    {
        m_TS = ts;

        m_playedCardsUSA = new GameObject[9];
        m_playedCardsUSSR = new GameObject[9];

        for (int i = 0; i < 9; ++i)
        {
            m_playedCardsUSA[i] = null;
            m_playedCardsUSSR[i] = null;
        }

        SetActive(false);
    }

    public void SetActive(bool bActive)
    {
        // Closing resets the turn marker and removes the temporary cards, so the next opening
        // rebuilds them.
        if (!bActive)
        {
            m_currentTurn = -1;
            ClearCards();
        }
        else
        {
            byte[] dataBuf = new byte[512];
            GCHandle gch = GCHandle.Alloc(dataBuf, GCHandleType.Pinned);
            IntPtr dataPtr = gch.AddrOfPinnedObject();   

            // A side whose ID is -1 keeps whatever name text it already had.
            if (m_TS.m_GameWorld.m_PlayerID[(int)EPlayer.USSR] != -1)
            {
                TwilightLib.GetGamePlayerInfo(m_TS.m_GameWorld.m_PlayerID[(int)EPlayer.USSR], dataPtr, k_maxDataSize);
                GamePlayerInfo info = (GamePlayerInfo)(Marshal.PtrToStructure(dataPtr, typeof(GamePlayerInfo)));
                m_playerNameUSSR.text = info.displayName;
            }

            if (m_TS.m_GameWorld.m_PlayerID[(int)EPlayer.US] != -1)
            {
                TwilightLib.GetGamePlayerInfo(m_TS.m_GameWorld.m_PlayerID[(int)EPlayer.US], dataPtr, k_maxDataSize);
                GamePlayerInfo info = (GamePlayerInfo)(Marshal.PtrToStructure(dataPtr, typeof(GamePlayerInfo)));
                m_playerNameUSA.text = info.displayName;
            }

            gch.Free();
        }
        
        gameObject.SetActive(bActive);
    }

    public void UpdateDisplay()
    {
        // Cleared so DisplayTurn below always rebuilds, even if this turn was already on screen.
        m_currentTurn = -1;

        m_TS.m_musicHandler.PlaySoundEffect(SoundEffects.TurnMenu);
        
        int turnNum = m_TS.m_GameWorld.m_Turn;
        // Turn 0 is shown as turn 1 in the current-turn highlight and text, but DisplayTurn still
        // receives the raw value, so at turn 0 no selected-turn highlight matches and the viewing
        // text reads 00.
        if (turnNum == 0)
            turnNum = 1;

        // Highlight i stands for turn i + 1.
        for (int i = 0; i < m_currentTurnHighlights.Length; ++i)
            m_currentTurnHighlights[i].SetActive((i + 1) == turnNum);

        // Padded to two digits, so turn 3 shows as 03.
        if (m_currentTurnText != null)
            m_currentTurnText.text = turnNum.ToString().PadLeft(2, '0');

        DisplayTurn(m_TS.m_GameWorld.m_Turn, true);

        //  Now get the deck info
        byte[] dataBuf = new byte[k_maxDataSize];
        GCHandle gch = GCHandle.Alloc(dataBuf, GCHandleType.Pinned);
        IntPtr dataPtr = gch.AddrOfPinnedObject();
        TwilightLib.GetGameDeckCounts(dataPtr, k_maxDataSize);
        GameData.GameDeckCounts deckInfo = (GameData.GameDeckCounts)(Marshal.PtrToStructure(dataPtr, typeof(GameData.GameDeckCounts)));

        if (m_drawPileCountText != null)
            m_drawPileCountText.text = deckInfo.draw_pile_count.ToString();
        if (m_discardPileCountText != null)
            m_discardPileCountText.text = deckInfo.discard_pile_count.ToString();
        if (m_removedPileCountText != null)
            m_removedPileCountText.text = deckInfo.removed_pile_count.ToString();

        gch.Free();
    }

    /// <summary>
    /// Shows the given turn; asking for the turn already on screen does nothing.
    /// </summary>
    public void ChangeTurnDisplay(int turnNumber)
    {
        DisplayTurn(turnNumber, m_TS.m_GameWorld.m_Turn == turnNumber);
    }

    private void DisplayTurn(int turnNumber, bool isCurrentTurn)
    {
        if (m_currentTurn == turnNumber)    //  Don't update if it's the same turn number
            return;

        // Old cards go before any new ones are created, so slots never hold two objects.
        ClearCards();

        for (int i = 0; i < m_selectedTurnHighlights.Length; ++i)
            m_selectedTurnHighlights[i].SetActive((i + 1) == turnNumber);

        if (m_viewingTurnText != null)
            m_viewingTurnText.text = turnNumber.ToString().PadLeft(2, '0');

        byte[] dataBuf = new byte[k_maxDataSize];
        GCHandle gch = GCHandle.Alloc(dataBuf, GCHandleType.Pinned);
        IntPtr dataPtr = gch.AddrOfPinnedObject();
        TwilightLib.GetGameTurnPlayedCards(turnNumber, dataPtr, k_maxDataSize);
        GameData.GameTurnPlayedCards turnPlayedCardsInfo = (GameData.GameTurnPlayedCards)(Marshal.PtrToStructure(dataPtr, typeof(GameData.GameTurnPlayedCards)));

        // Example: a turn with 7 US action rounds leaves USA round 7 fully opaque and fades round
        // 8 to m_actionAlpha.
        m_USAAction7.alpha = turnPlayedCardsInfo.action_round_count_usa < 7 ? m_actionAlpha : 1f;
        m_USAAction8.alpha = turnPlayedCardsInfo.action_round_count_usa < 8 ? m_actionAlpha : 1f;
        m_USSRAction7.alpha = turnPlayedCardsInfo.action_round_count_ussr < 7 ? m_actionAlpha : 1f;
        m_USSRAction8.alpha = turnPlayedCardsInfo.action_round_count_ussr < 8 ? m_actionAlpha : 1f;

        TwilightCardManager cardManager = m_TS.gameObject.GetComponent<TwilightCardManager>();

        // A card value of 0 marks an empty slot; each nonzero value becomes a new face-up
        // temporary card, placed on its slot's locator when one exists and stored so ClearCards
        // can destroy it.
        for (int i = 0; i < 9; ++i)
        {
            if (turnPlayedCardsInfo.played_cards_ussr[i] != 0)
            {
                m_playedCardsUSSR[i] = cardManager.CreateTemporaryCard((ECard)turnPlayedCardsInfo.played_cards_ussr[i]);

                TwilightCard tempCard = m_playedCardsUSSR[i].GetComponent<TwilightCard>();
                tempCard.MakeFacedown(false);

                if (m_cardLocatorListUSSR[i] != null)
                {
                    m_cardLocatorListUSSR[i].PlaceAnimateObject(m_playedCardsUSSR[i].GetComponent<AnimateObject>(), true, true, false);
                }

                m_playedCardsUSSR[i].SetActive(true);
            }

            if (turnPlayedCardsInfo.played_cards_usa[i] != 0)
            {
                m_playedCardsUSA[i] = cardManager.CreateTemporaryCard((ECard)turnPlayedCardsInfo.played_cards_usa[i]);

                TwilightCard tempCard = m_playedCardsUSA[i].GetComponent<TwilightCard>();
                tempCard.MakeFacedown(false);

                if (m_cardLocatorListUSA[i] != null)
                {
                    m_cardLocatorListUSA[i].PlaceAnimateObject(m_playedCardsUSA[i].GetComponent<AnimateObject>(), true, true, false);
                }

                m_playedCardsUSA[i].SetActive(true);
            }
        }

        gch.Free();

        // Recorded only after the cards are built, so the repeat check in this method reflects
        // what is actually shown.
        m_currentTurn = turnNumber;
    }

    /// <summary>
    /// DestroyImmediate removes each object at once rather than at the end of the frame, and
    /// nulling the slot makes a second call harmless.
    /// </summary>
    private void ClearCards()
    {
        for (int i = 0; i < 9; ++i)
        {
            if (m_playedCardsUSA[i] != null)
            {
                DestroyImmediate(m_playedCardsUSA[i]);
                m_playedCardsUSA[i] = null;
            }

            if (m_playedCardsUSSR[i] != null)
            {
                DestroyImmediate(m_playedCardsUSSR[i]);
                m_playedCardsUSSR[i] = null;
            }
        }
    }
}
