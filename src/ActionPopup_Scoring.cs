/*
 * Shows a region scoring breakdown for both superpowers: flags of the countries each side
 * controls, the points per category, the net victory point change and any resulting game win. It
 * also offers buttons to cancel, commit or acknowledge the result. UpdateDisplay or
 * UpdateDisplayNoCard must run first. Each stores the game object, shows the local side's panel
 * and calls UpdateRegionData, which reads a score struct from the native library, fills every text
 * and stores the signed point change in m_ResultVictoryPoints. The button handlers then use that
 * shared state: they play the pending point animation once, move the card that was handed in to
 * the resolving tray or back to the hand, and select the scoring card option on commit.
 * DismissPopup destroys any temporary card and clears the stored numbers.
 */
using UnityEngine;
using System.Runtime.InteropServices; 
using UnityEngine.UI;
using System;
using SmartLocalization;

public class ActionPopup_Scoring : Popup_Base
{
    public AnimationLocator m_cardLocator;
    public GameObject m_USSR_Display;
    public GameObject m_USA_Display;
    public Text m_titleText;
    public Text m_leftText;
    public Text m_USA_BattlegroundText;
    public Text m_USA_NonBattlegroundText;
    public Text m_USA_AdjacentText;
    public Text m_USA_RegionText;
    public Text m_USA_FinalText;
    public GameObject m_USA_PDC_Base;
    public GameObject m_USA_EuropeWin;
    public Text m_USA_BattlegroundVPText;
    public Text m_USA_NonBattlegroundVPText;
    public Text m_USA_AdjacentVPText;
    public Text m_USA_RegionVPText;    
    public GameObject m_USA_AdjacentBase;
    public Text m_USSR_BattlegroundText;
    public Text m_USSR_NonBattlegroundText;
    public Text m_USSR_AdjacentText;
    public Text m_USSR_RegionText;
    public Text m_USSR_FinalText;
    public GameObject m_USSR_PDC_Base;
    public GameObject m_USSR_EuropeWin;
    public Text m_USSR_BattlegroundVPText;
    public Text m_USSR_NonBattlegroundVPText;
    public Text m_USSR_AdjacentVPText;
    public Text m_USSR_RegionVPText;    
    public GameObject m_USSR_AdjacentBase;
    public Text m_finalVP_Text_USSR;
    public Text m_finalVP_Text_USA;    
    public GameObject m_finalVP_Base_USSR;
    public GameObject m_finalVP_Base_USA;
    /// <summary>
    /// Pairs a flag image with its hover tooltip. UpdateRegionData writes each slot by index, so
    /// the battleground arrays need at least 7 entries, the non-battleground arrays 18 and the
    /// adjacent arrays 6.
    /// </summary>
    [Serializable]
    public struct CountryFlag
    {
        public Image flagImage;
        public Tooltip_Location tooltip;
    }    
    public CountryFlag[] m_USA_BattlegroundFlags0;
    public CountryFlag[] m_USA_NonBattlegroundFlags0;
    public CountryFlag[] m_USA_AdjacentFlags0;
    public CountryFlag[] m_USSR_BattlegroundFlags0;
    public CountryFlag[] m_USSR_NonBattlegroundFlags0;
    public CountryFlag[] m_USSR_AdjacentFlags0;
    public GameObject m_winner; 
    public Text m_winnerText;

    [SerializeField]
    private GameObject m_ActionButton_Cancel;
    [SerializeField]
    private GameObject m_ActionButton_Check;
    [SerializeField]
    private GameObject m_ActionButton_Commit;
    [SerializeField]
    private GameObject m_ActionButton_DefconWarning;
    [SerializeField]
    private GameObject m_ActionButton_VictoryUSSR;
    [SerializeField]
    private GameObject m_ActionButton_VictoryUSA;

    /// <summary>
    /// Byte size of the buffer handed to the native score query. The score struct is marshaled from
    /// this buffer, so its layout has to fit in these bytes.
    /// </summary>
    public const int k_maxDataSize = 512;

    /// <summary>
    /// Temporary card created by this popup. ReturnCard destroys it, so it never outlives the
    /// popup.
    /// </summary>
    private TwilightCard m_ownedCard;
    /// <summary>
    /// Card supplied by the caller and animated onto the popup's locator. It is never destroyed
    /// here: it is sent either to the resolving tray or back to the hand, and then the reference is
    /// cleared.
    /// </summary>
    private TwilightCard m_animateCard; 
    private TwilightStruggle m_ts;
    /// <summary>
    /// Filled from the score struct's score_card_number. Adding the card offset to it gives the id
    /// used to create a temporary card.
    /// </summary>
    private ushort m_ScoringCardNumber;
    /// <summary>
    /// Instance id selected as a game option on commit. Zero means there is nothing to select, as
    /// in result mode or the no-card view.
    /// </summary>
    private ushort m_SelectedScoringCardID;
    /// <summary>
    /// Net points, USA minus USSR, so positive favours the USA. A nonzero value means the point
    /// animation has not played yet. Each handler that plays it resets the value to zero so it
    /// cannot play twice.
    /// </summary>
    private int m_ResultVictoryPoints;

    /// <summary>
    /// Only makes the object visible. The content and buttons come from UpdateDisplay or
    /// UpdateDisplayNoCard.
    /// </summary>
    public override void ActivatePopup()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides every button and destroys only the temporary card. A card passed in through
    /// UpdateDisplay is left to the button handlers.
    /// </summary>
    public override void DismissPopup()
    {
        HidePopupButtons();
        ReturnCard(true);
        m_ScoringCardNumber = 0;
        m_SelectedScoringCardID = 0;
        m_ResultVictoryPoints = 0;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The checks run in a fixed order. When both a block flag and the matching force flag are set,
    /// the force flag wins: commit or check ends up visible, while the DEFCON warning and both
    /// victory banners stay hidden.
    /// </summary>
    public override void HandleTutorialFlags(uint tutorialFlags)
    {
        if ((tutorialFlags & (uint)ETutorialFlags.BLOCK_ALTERNATIVE) != 0)
        {
            if (m_ActionButton_Cancel != null)
                m_ActionButton_Cancel.SetActive(false);
        }


        if ((tutorialFlags & (uint)ETutorialFlags.BLOCK_COMMIT) != 0)
        {
            if (m_ActionButton_Commit != null)
                m_ActionButton_Commit.SetActive(false);
            if (m_ActionButton_DefconWarning != null)
                m_ActionButton_DefconWarning.SetActive(false);

            if (m_ActionButton_VictoryUSSR != null)
                m_ActionButton_VictoryUSSR.SetActive(false);
            if (m_ActionButton_VictoryUSA != null)
                m_ActionButton_VictoryUSA.SetActive(false);
        }

        if ((tutorialFlags & (uint)ETutorialFlags.BLOCK_RESULTS) != 0)
        {
            if (m_ActionButton_Check != null)
                m_ActionButton_Check.SetActive(false);
        }

        if ((tutorialFlags & (uint)ETutorialFlags.FORCE_COMMIT) != 0) // activate commit button
        {
            if (m_ActionButton_Commit != null)
                m_ActionButton_Commit.SetActive(true);

            if (m_ActionButton_DefconWarning != null)
                m_ActionButton_DefconWarning.SetActive(false);

            if (m_ActionButton_VictoryUSSR != null)
                m_ActionButton_VictoryUSSR.SetActive(false);

            if (m_ActionButton_VictoryUSA != null)
                m_ActionButton_VictoryUSA.SetActive(false);
        }
            

        if ((tutorialFlags & (uint)ETutorialFlags.FORCE_RESULTS) != 0) 
        {
            if (m_ActionButton_Check != null)
                m_ActionButton_Check.SetActive(true);
        }
    }

    /// <summary>
    /// Turns off all six buttons. Each reference is null-checked, so a popup built without some of
    /// them still works.
    /// </summary>
    public void HidePopupButtons()
    {
        if (m_ActionButton_Cancel != null)
            m_ActionButton_Cancel.SetActive(false);
        if (m_ActionButton_Check != null)
            m_ActionButton_Check.SetActive(false);
        if (m_ActionButton_Commit != null)
            m_ActionButton_Commit.SetActive(false);
        if (m_ActionButton_DefconWarning != null)
            m_ActionButton_DefconWarning.SetActive(false);
        if (m_ActionButton_VictoryUSSR != null)
            m_ActionButton_VictoryUSSR.SetActive(false);
        if (m_ActionButton_VictoryUSA != null)
            m_ActionButton_VictoryUSA.SetActive(false);
    }

    /// <summary>
    /// Result mode shows only Check. Otherwise Cancel and Commit are shown, the DEFCON warning
    /// follows bDefconWarning, and a victory banner appears only when winner_index equals that
    /// side's Side value. Any other winner_index lights neither banner.
    /// </summary>
    public void ShowPopupButtons(bool bIsResult, int winner_index, bool bDefconWarning)
    {
        if (bIsResult)
        {
            if (m_ActionButton_Check != null)
                m_ActionButton_Check.SetActive(true);
            if (m_ActionButton_Cancel != null)
                m_ActionButton_Cancel.SetActive(false);
            if (m_ActionButton_Commit != null)
                m_ActionButton_Commit.SetActive(false);
            if (m_ActionButton_DefconWarning != null)
                m_ActionButton_DefconWarning.SetActive(false);
            if (m_ActionButton_VictoryUSSR != null)
                m_ActionButton_VictoryUSSR.SetActive(false);
            if (m_ActionButton_VictoryUSA != null)
                m_ActionButton_VictoryUSA.SetActive(false);
        }
        else
        {
            if (m_ActionButton_Cancel != null)
                m_ActionButton_Cancel.SetActive(true);
            if (m_ActionButton_Commit != null)
                m_ActionButton_Commit.SetActive(true);
            if (m_ActionButton_DefconWarning != null)
                m_ActionButton_DefconWarning.SetActive(bDefconWarning);
            if (m_ActionButton_VictoryUSSR != null)
                m_ActionButton_VictoryUSSR.SetActive(winner_index == (int)Side.USSR);
            if (m_ActionButton_VictoryUSA != null)
                m_ActionButton_VictoryUSA.SetActive(winner_index == (int)Side.USA);
            if (m_ActionButton_Check != null)
                m_ActionButton_Check.SetActive(false);
        }
    }

    /// <summary>
    /// Sends the card that was handed in back to the hand, which also pops it from the resolve
    /// list, and selects the hinted option when it can be selected. It then switches to the TRAP
    /// popup if a second hinted option is selectable, and otherwise closes.
    /// </summary>
    public override void OnActionButtonCancel()
    {
        ReturnAnimateCard();
  
        if (GameOptions.IsSelectableHint(40961))
            GameOptions.SelectOptionByHint(40961);

        if (GameOptions.IsSelectableHint(41119))
        {
            m_PopupManager.SetPopup(EPopups.TRAP);
        }
        else
        {
            m_PopupManager.SetPopup(EPopups.NONE);
        }
    }

    /// <summary>
    /// The game object is looked up by its scene path here. The stored m_ts is used only for the
    /// animation.
    /// </summary>
    public override void OnActionButtonCheck()
    {
        TwilightStruggle ts = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();

        // A positive value animates from the USA point badge and a negative one from the USSR
        // badge. The value is then zeroed so the animation cannot run a second time.
        if (m_ResultVictoryPoints != 0)
        {
            if (m_ts != null)
                m_ts.StartAnimationVictoryPoints(m_ResultVictoryPoints, m_ResultVictoryPoints > 0 ? m_finalVP_Base_USA : m_finalVP_Base_USSR);
            m_ResultVictoryPoints = 0;
        }

        ResolveAnimateCard();

        // During final scoring the flow goes on to the final scoring details popup instead of
        // closing.
        if (ts.m_bFinalScoring)
        {
            m_PopupManager.SetPopup(EPopups.DETAILS_FINAL_SCORING);
        }
        else
        {
            m_PopupManager.SetPopup(EPopups.NONE);
        }
    }

    public override void OnActionButtonCommit()
    {
        // if user has not animated yet, do it now
        if (m_ResultVictoryPoints != 0)
        {
            if (m_ts != null)
                m_ts.StartAnimationVictoryPoints(m_ResultVictoryPoints, m_ResultVictoryPoints > 0 ? m_finalVP_Base_USA : m_finalVP_Base_USSR);
            m_ResultVictoryPoints = 0;
        }

        ResolveAnimateCard();

        // Zero in result mode, so nothing is selected then. Otherwise the scoring card's option is
        // chosen only if the game reports it as selectable.
        if (m_SelectedScoringCardID != 0)
        {
            if (GameOptions.IsSelectableInstanceID(m_SelectedScoringCardID))
                GameOptions.SelectOptionByInstanceID(m_SelectedScoringCardID);
        }

        m_PopupManager.SetPopup(EPopups.NONE);
        
        // must commit move first, then commit AchievementManager queue
        TwilightLib.CommitTemporaryMoveBuffer();
        // Shows the waiting message once the move is sent.
        GameOptions.SetWaitingMessage();

        if (m_ts != null && m_ts.m_achievementManager != null)
        {
            m_ts.m_achievementManager.CommitQueue();
        }
    }

    /// <summary>
    /// Sets up the popup for a card play or its result. In result mode the selected id is 0;
    /// otherwise it is the source card number plus the card offset, so card 5 gives 5 plus that
    /// offset.
    /// </summary>
    public void UpdateDisplay(int currentPlayerID, int sourceCardNumber, TwilightCard animateCard, TwilightStruggle ts,  bool bIsResult)
    {
       
        m_SelectedScoringCardID = (ushort)(bIsResult ? 0 : sourceCardNumber + (int)CardDefinitions.ECardOffset.CARD_DEFINE_ECARD_OFFSET);
        m_ts = ts;
         
        int winner_index = 0;  
        // Only the local player's side panel is shown; the other is hidden.
        bool isUSA = m_ts.m_GameWorld.GetSuperpowerFromPlayerID(m_ts.GetLocalPlayerIndex()) == EPlayer.US;

        if (m_USSR_Display != null)
            m_USSR_Display.SetActive(!isUSA);

        if (m_USA_Display != null)
            m_USA_Display.SetActive(isUSA);


        

        // With currentPlayerID equal to -1, the region data and card setup are skipped.
        // winner_index stays 0, and the texts keep whatever they showed before.
        if (currentPlayerID != -1)
        {
            // Region 0 is passed together with the card number. The struct that comes back sets
            // m_ScoringCardNumber, which the temporary card branch below depends on, so this call
            // has to come first.
            winner_index = UpdateRegionData(0, sourceCardNumber);
            if (animateCard != null)
            {
                // card is currently in action dialog. 
                m_animateCard = animateCard; 


                // The locator is given the card's own AnimationManager before the card is animated
                // onto it.
                if (m_cardLocator != null)
                {
                    AnimateObject anim = m_animateCard.GetComponent<AnimateObject>();
                    if (anim != null)
                    {
                        AnimationManager am = anim.GetAnimationManager();
                        if (am != null)
                        {
                            m_cardLocator.SetAnimationManager(am);
                            am.StartAnimationToLocator(anim, m_cardLocator, 0, null, 0.0f);
                        }
                    }
                }
            }
            else 
            {
                // create temporary card 

                TwilightCardManager cardManager = m_ts.gameObject.GetComponent<TwilightCardManager>();                
                // Uses the m_ScoringCardNumber just set by UpdateRegionData. The card is turned
                // face up, placed straight on the locator and then activated.
                GameObject card = cardManager.CreateTemporaryCard((int)CardDefinitions.ECardOffset.CARD_DEFINE_ECARD_OFFSET + m_ScoringCardNumber);
                m_ownedCard = card.GetComponent<TwilightCard>();
                if (m_ownedCard != null)
                {
                    m_ownedCard.MakeFacedown(false);
                }
                if (m_cardLocator != null)
                {
                    m_cardLocator.PlaceAnimateObject(card.GetComponent<AnimateObject>(),true,false,false);
                }                 

                card.SetActive(true);
            }
        }

        // The DEFCON warning shows when the pending level is 1 or lower. The query also runs when
        // currentPlayerID is -1.
        int pendingDEFCON = TwilightLib.GetPendingDefconLevel(currentPlayerID);
        ShowPopupButtons(bIsResult, winner_index, pendingDEFCON <= 1); 
    }

    /// <summary>
    /// Result-only view for a region scored without a card play. The card number passed is 0, so
    /// the region index chooses what is scored.
    /// </summary>
    public void UpdateDisplayNoCard(int regionIndex, TwilightStruggle ts)
    {
        m_SelectedScoringCardID = 0;
        m_ts = ts;

        ShowPopupButtons(true, 0, false);

        bool isUSA = m_ts.m_GameWorld.GetSuperpowerFromPlayerID(m_ts.GetLocalPlayerIndex()) == EPlayer.US;

        if (m_USSR_Display != null)
            m_USSR_Display.SetActive(!isUSA);

        if (m_USA_Display != null)
            m_USA_Display.SetActive(isUSA);

        UpdateRegionData(regionIndex, 0);
        // Zeroed right after the region data is filled, so Check plays no point animation in this
        // view even though the point badges are shown.
        m_ResultVictoryPoints = 0;
         
        TwilightCardManager cardManager = m_ts.gameObject.GetComponent<TwilightCardManager>();                
        // A temporary card is always created here, from the card number in the score struct.
        GameObject card = cardManager.CreateTemporaryCard((int)CardDefinitions.ECardOffset.CARD_DEFINE_ECARD_OFFSET + m_ScoringCardNumber);
        m_ownedCard = card.GetComponent<TwilightCard>();
        if (m_ownedCard != null)
        {
            m_ownedCard.MakeFacedown(false);
        }
        if (m_cardLocator != null)
        {
            m_cardLocator.PlaceAnimateObject(card.GetComponent<AnimateObject>(),true,false,false);
        }                 

        card.SetActive(true);

    }

    /// <summary>
    /// Turns a region influence state into a fixed label. Any state that is not one of the three
    /// known values reads NO PRESENCE.
    /// </summary>
    private String GetRegionString(int regionIndex, int playerState)
    {
        if (playerState == (int)ERegionInfluenceState.ERIT_CONTROLLED)
            return "CONTROL";
        else if (playerState == (int)ERegionInfluenceState.ERIT_DOMINATED)
            return "DOMINATION";
        else if (playerState == (int)ERegionInfluenceState.ERIT_PRESENCE)
            return "PRESENCE";
        else
            return "NO PRESENCE";
    }


    /// <summary>
    /// Fills both panels from native score data and returns the winner index: Side.USSR, Side.USA,
    /// or 0 when neither side reaches the win threshold.
    /// </summary>
    private int UpdateRegionData(int regionIndex, int scoreCardNumber)
    {
        int winner_index = 0; 
        // the Region we are currently scoring
        byte[] buffer = new byte[k_maxDataSize];
        // The buffer is pinned so its address stays fixed while the native call writes into it.
        // PtrToStructure copies the data into a managed struct, so freeing the handle afterwards
        // leaves dataStruct valid.
        GCHandle pinnedArray = GCHandle.Alloc(buffer, GCHandleType.Pinned);
        IntPtr pointer = pinnedArray.AddrOfPinnedObject();
        TwilightLib.GetGameRegionScoreState(regionIndex, scoreCardNumber, pointer, k_maxDataSize);
        GameData.GameRegionScoreState dataStruct = (GameData.GameRegionScoreState)Marshal.PtrToStructure(pointer, typeof(GameData.GameRegionScoreState));
        pinnedArray.Free();

         
        m_ScoringCardNumber = (ushort) dataStruct.score_card_number;
        

        // The card name is uppercased and asterisks are stripped. The result is the left label.
        string sCardName = TwilightCardDefinitions.GetCardName(m_ScoringCardNumber).ToUpper();
        sCardName = sCardName.Replace("*", string.Empty);

        m_leftText.text = sCardName; 
        string sSpace = " ";

        // n keeps the original length, and each pass inserts a space after the i-th original
        // letter, at index 2i+1. For example, ASIA becomes A SIA, then A S IA, then A S I A, and
        // finally ends with a trailing space.
        for(int n = sCardName.Length, i = 0; i < n; i++ ) 
        {
            sCardName = sCardName.Insert(2 * i + 1, sSpace);
        }
        m_titleText.text = sCardName;
        
        // The adjacent-to-enemy row is shown only for Europe, Asia and the Middle East.
        if (regionIndex == (int)ERegions.ER_EUROPE || regionIndex == (int)ERegions.ER_ASIA || regionIndex == (int)ERegions.ER_MIDDLE_EAST)
        {
            m_USA_AdjacentBase.SetActive(true);
            m_USSR_AdjacentBase.SetActive(true);
        }
        else
        {
            m_USA_AdjacentBase.SetActive(false);
            m_USSR_AdjacentBase.SetActive(false);
        }

        string countryDisplayName;

        // Gives flag sprites by country display name. It is found by its scene path.
        TempCountryManager tcm = GameObject.Find("/TempCountryManager").GetComponent<TempCountryManager>();


        // Fills up to 7 battleground flag slots. Slots beyond the count are hidden so flags from
        // an earlier display do not remain. A count above 7 still shows in full in the count text.
        for (int i = 0 ; i < 7; i++)
        {
            if (i < dataStruct.control_battleground_count_usa)
            {
                m_USA_BattlegroundFlags0[i].flagImage.gameObject.SetActive(true);
                countryDisplayName = Country.GetCountryDisplayName(dataStruct.control_battleground_list_usa[i]);
                m_USA_BattlegroundFlags0[i].flagImage.sprite = tcm.GetFlag(countryDisplayName);
                m_USA_BattlegroundFlags0[i].tooltip.m_tooltipText = countryDisplayName; 
            }
            else
            {
                m_USA_BattlegroundFlags0[i].flagImage.gameObject.SetActive(false);
            }
        }

        // Same pattern with 18 non-battleground slots.
        for (int i = 0 ; i < 18; i++)
        {
            if (i < dataStruct.control_nonbattleground_count_usa)
            {
                m_USA_NonBattlegroundFlags0[i].flagImage.gameObject.SetActive(true);
                countryDisplayName = Country.GetCountryDisplayName(dataStruct.control_nonbattleground_list_usa[i]);
                m_USA_NonBattlegroundFlags0[i].flagImage.sprite = tcm.GetFlag(countryDisplayName);
                m_USA_NonBattlegroundFlags0[i].tooltip.m_tooltipText = countryDisplayName;  
            }
            else
            {
                m_USA_NonBattlegroundFlags0[i].flagImage.gameObject.SetActive(false);
            }
        }

        // Same pattern with 6 adjacent-to-enemy slots.
        for (int i = 0 ; i < 6; i++)
        {
            if (i < dataStruct.control_adjacent_to_enemy_count_usa)
            {
                m_USA_AdjacentFlags0[i].flagImage.gameObject.SetActive(true);
                countryDisplayName = Country.GetCountryDisplayName(dataStruct.control_adjacent_to_enemy_list_usa[i]);
                m_USA_AdjacentFlags0[i].flagImage.sprite = tcm.GetFlag(countryDisplayName);
                m_USA_AdjacentFlags0[i].tooltip.m_tooltipText = countryDisplayName;  
            }
            else
            {
                m_USA_AdjacentFlags0[i].flagImage.gameObject.SetActive(false);
            }
        }


        m_USA_BattlegroundText.text = dataStruct.control_battleground_count_usa.ToString();
        m_USA_NonBattlegroundText.text = dataStruct.control_nonbattleground_count_usa.ToString();
        m_USA_AdjacentText.text = dataStruct.control_adjacent_to_enemy_count_usa.ToString();
        m_USA_RegionText.text = GetRegionString( regionIndex, dataStruct.player_score_state_usa ); 
        // When the USA controls Europe, the final text reads WIN instead of a point total.
        m_USA_FinalText.text = regionIndex == (int)ERegions.ER_EUROPE && dataStruct.player_score_state_usa == (int)ERegionInfluenceState.ERIT_CONTROLLED ? "WIN" : dataStruct.region_victory_points_usa.ToString();
        
        m_USA_EuropeWin.SetActive(regionIndex == (int)ERegions.ER_EUROPE && dataStruct.player_score_state_usa == (int)ERegionInfluenceState.ERIT_CONTROLLED);
        // The badge is hidden for South America and whenever the Europe win marker is shown.
        // activeSelf is read right after that marker is set.
        m_USA_PDC_Base.SetActive(regionIndex != (int)ERegions.ER_SOUTH_AMERICA && !m_USA_EuropeWin.activeSelf);
        // In South America each battleground counts double: 3 battlegrounds show 6 here and 3
        // elsewhere. Non-battleground points show the count only in South America and 0 elsewhere.
        m_USA_BattlegroundVPText.text = (((regionIndex == (int)ERegions.ER_SOUTH_AMERICA) ? 2 : 1) * dataStruct.control_battleground_count_usa).ToString();
        m_USA_NonBattlegroundVPText.text = ((regionIndex == (int)ERegions.ER_SOUTH_AMERICA) ? dataStruct.control_nonbattleground_count_usa : 0).ToString();
        m_USA_AdjacentVPText.text = dataStruct.control_adjacent_to_enemy_count_usa.ToString();       
        m_USA_RegionVPText.text = dataStruct.player_state_victory_points_usa.ToString();

        // Repeats the USA steps with the USSR lists and panel.
        for (int i = 0 ; i < 7; i++)
        {
            if (i < dataStruct.control_battleground_count_ussr)
            {
                m_USSR_BattlegroundFlags0[i].flagImage.gameObject.SetActive(true);
                countryDisplayName = Country.GetCountryDisplayName(dataStruct.control_battleground_list_ussr[i]);
                m_USSR_BattlegroundFlags0[i].flagImage.sprite = tcm.GetFlag(countryDisplayName);
                m_USSR_BattlegroundFlags0[i].tooltip.m_tooltipText = countryDisplayName; 
            }
            else
            {
                m_USSR_BattlegroundFlags0[i].flagImage.gameObject.SetActive(false);
            }
        }

        for (int i = 0 ; i < 18; i++)
        {
            if (i < dataStruct.control_nonbattleground_count_ussr)
            {
                m_USSR_NonBattlegroundFlags0[i].flagImage.gameObject.SetActive(true);
                countryDisplayName = Country.GetCountryDisplayName(dataStruct.control_nonbattleground_list_ussr[i]);
                m_USSR_NonBattlegroundFlags0[i].flagImage.sprite = tcm.GetFlag(countryDisplayName);
                m_USSR_NonBattlegroundFlags0[i].tooltip.m_tooltipText = countryDisplayName;  
            }
            else
            {
                m_USSR_NonBattlegroundFlags0[i].flagImage.gameObject.SetActive(false);
            }
        }

        for (int i = 0 ; i < 6; i++)
        {
            if (i < dataStruct.control_adjacent_to_enemy_count_ussr)
            {
                m_USSR_AdjacentFlags0[i].flagImage.gameObject.SetActive(true);
                countryDisplayName = Country.GetCountryDisplayName(dataStruct.control_adjacent_to_enemy_list_ussr[i]);
                m_USSR_AdjacentFlags0[i].flagImage.sprite = tcm.GetFlag(countryDisplayName);
                m_USSR_AdjacentFlags0[i].tooltip.m_tooltipText = countryDisplayName;  
            }
            else
            {
                m_USSR_AdjacentFlags0[i].flagImage.gameObject.SetActive(false);
            }
        }

        m_USSR_BattlegroundText.text = dataStruct.control_battleground_count_ussr.ToString();
        m_USSR_NonBattlegroundText.text = dataStruct.control_nonbattleground_count_ussr.ToString();
        m_USSR_AdjacentText.text = dataStruct.control_adjacent_to_enemy_count_ussr.ToString();
        m_USSR_RegionText.text = GetRegionString( regionIndex, dataStruct.player_score_state_ussr );
        // When a side controls Europe, its final text reads WIN instead of a point total.
        m_USSR_FinalText.text = regionIndex == (int)ERegions.ER_EUROPE && dataStruct.player_score_state_ussr == (int)ERegionInfluenceState.ERIT_CONTROLLED ? "WIN" : dataStruct.region_victory_points_ussr.ToString();

        m_USSR_EuropeWin.SetActive(regionIndex == (int)ERegions.ER_EUROPE && dataStruct.player_score_state_ussr == (int)ERegionInfluenceState.ERIT_CONTROLLED);
        m_USSR_PDC_Base.SetActive(regionIndex != (int)ERegions.ER_SOUTH_AMERICA && !m_USSR_EuropeWin.activeSelf);
        m_USSR_BattlegroundVPText.text = (((regionIndex == (int)ERegions.ER_SOUTH_AMERICA) ? 2 : 1) * dataStruct.control_battleground_count_ussr).ToString();
        m_USSR_NonBattlegroundVPText.text = ((regionIndex == (int)ERegions.ER_SOUTH_AMERICA) ? dataStruct.control_nonbattleground_count_ussr : 0).ToString();
        m_USSR_AdjacentVPText.text = dataStruct.control_adjacent_to_enemy_count_ussr.ToString();       
        m_USSR_RegionVPText.text = dataStruct.player_state_victory_points_ussr.ToString();


        // USA points minus USSR points. For example, USA 7 and USSR 3 give +4, in favour of the
        // USA.
        int VP_Gain = dataStruct.region_victory_points_usa - dataStruct.region_victory_points_ussr;

        // The change is added to the current track to test the win threshold of plus or minus 20.
        // A track of 17 plus 4 gives 21, so the USA victory banner is lit.
        int resultVP = m_ts.m_GameWorld.m_VPTrack + VP_Gain;

        if (resultVP  <= -20)
        {
            m_winner.SetActive(true);
            winner_index = (int)Side.USSR;
        }
        else if (resultVP >= 20)
        {
            m_winner.SetActive(true);
            winner_index = (int)Side.USA;
        }
        else
        {
            m_winner.SetActive(false);
        }



        // Only the badge of the side that gains is shown, and a change of 0 hides both. Beyond
        // plus or minus 100 it reads WIN. Otherwise D2 pads to two digits, so 4 shows as 04, and
        // the USSR value is negated, so -7 shows as 07.
        if (VP_Gain > 0)
        {
            m_finalVP_Base_USA.SetActive(true);
            m_finalVP_Base_USSR.SetActive(false);

            if (VP_Gain > 100)
            {
                m_finalVP_Text_USA.text = "WIN";   
            }
            else
            {
                m_finalVP_Text_USA.text = VP_Gain.ToString("D2");  
            }
        }
        else if (VP_Gain < 0)
        {
            
            m_finalVP_Base_USSR.SetActive(true);
            m_finalVP_Base_USA.SetActive(false);

            if (VP_Gain < -100)
            {
                m_finalVP_Text_USSR.text = "WIN";   
            }
            else
            {
                m_finalVP_Text_USSR.text = (-1 * VP_Gain).ToString("D2");   
            }
        }
        else
        {
            m_finalVP_Base_USA.SetActive(false);
            m_finalVP_Base_USSR.SetActive(false);
        }

        // Kept for the point animation that Check or Commit plays.
        m_ResultVictoryPoints = VP_Gain;

        return winner_index;
    }

    /// <summary>
    /// Destroys only the popup's own temporary card and does it at once, not at the end of the
    /// frame. A card that was handed in is not touched.
    /// </summary>
    public void ReturnCard(bool bPlaceInHand)
    {
        if (m_ownedCard != null)
        {
            DestroyImmediate(m_ownedCard.gameObject);
            m_ownedCard = null;
        }
    }


    /// <summary>
    /// Pops the card from the game's resolve list by its definition index and animates it back to
    /// the local hand tray. The reference is cleared even when no tray exists.
    /// </summary>
    void  ReturnAnimateCard()
    {
        if (m_animateCard != null)
        {
            int cardDefinitionIndex = m_animateCard.GetComponent<TwilightCard>().DefinitionIndex;

            TwilightStruggle ts = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();

            ts.m_GameWorld.PopResolveCard((ECard)cardDefinitionIndex);

            AnimationLocator LocalPlayerHandTray = ts.m_LocalPlayerHandTray;

            if (LocalPlayerHandTray != null)
            {
                AnimateObject anim = m_animateCard.GetComponent<AnimateObject>();
                if (anim != null)
                {
                    AnimationManager am = anim.GetAnimationManager();
                    if (am != null)
                        am.StartAnimationToLocator(anim, LocalPlayerHandTray, 0, null, 0.0f);
                }
            }
            m_animateCard = null;            
        }

    }

    /// <summary>
    /// Animates the card that was handed in to the resolving tray. Clearing the reference makes any
    /// later call to this method or to ReturnAnimateCard do nothing.
    /// </summary>
    void ResolveAnimateCard()
    {
        
        if (m_animateCard != null)
        {
            TwilightStruggle ts = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();

            AnimationLocator ResolvingCardsTray = ts.m_ResolvingCardsTray;

            if (ResolvingCardsTray != null)
            {
                AnimateObject anim = m_animateCard.GetComponent<AnimateObject>();
                if (anim != null)
                {
                    AnimationManager am = anim.GetAnimationManager();
                    if (am != null)
                        am.StartAnimationToLocator(anim, ResolvingCardsTray, 0, null, 0.0f);
                }
            }
            m_animateCard = null;            
        }

    }
}
