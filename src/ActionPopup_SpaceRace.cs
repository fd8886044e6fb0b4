/*
 * Shows the space race action popup: the track, the card being played, the die result and the
 * buttons to roll, cancel or confirm. UpdateDisplay has the native TwilightLib write the player's
 * space race state into a pinned byte buffer, copies it into a GamePlayerSpaceRaceState, and from
 * that sets the marker objects, the die or auto-success result, and any victory points won. The
 * card on show is either a caller-supplied card animated to m_cardLocator or a temporary card this
 * popup creates and later destroys in ReturnCard. Roll and Cancel pick the matching game option by
 * hint and send the animated card on. Check plays the stored victory point animation and refreshes
 * the HUD track.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using UnityEngine.UI;


/// <summary>
/// Popup driven by a popup manager through the Popup_Base overrides; UpdateDisplay must run before
/// activation for the shown content to match the current state.
/// </summary>
public class ActionPopup_SpaceRace : Popup_Base
{
    /// <summary>
    /// One entry per track space, indexed by track level. UpdateDisplay toggles each object by
    /// comparing the index with both superpowers' levels.
    /// </summary>
    [Serializable]
    public struct SpaceRaceSpace
    {
        public GameObject USSR;
        public GameObject USA;
        public GameObject Both;
        public GameObject ActiveAbilityUSSR;
        public GameObject ActiveAbilityUSA;
        public GameObject AbilityUsedUSSR;
        public GameObject AbilityUsedUSA;
    }
    /// <summary>
    /// Byte size of the buffer handed to the native space race query. The marshalled
    /// GamePlayerSpaceRaceState has to fit within it.
    /// </summary>
    public const int k_maxDataSize = 256;
    
    /// <summary>
    /// Target for the card: an animated card travels to it, a temporary card is placed on it
    /// directly.
    /// </summary>
    [SerializeField]    private AnimationLocator    m_cardLocator           = null;

    [SerializeField]    private GameObject m_StandardTrack      = null;
    
    /// <summary>
    /// Index i stands for track level i. A level outside the array's length lights no marker.
    /// </summary>
    [SerializeField]    private SpaceRaceSpace[]    m_spaceRaceSpaces       = null;
    
    [SerializeField]    private GameObject m_AlternateTrack     = null;
    
    /// <summary>
    /// Same indexing as m_spaceRaceSpaces. UpdateDisplay also writes indices 4 and 6 of arrays
    /// sized to this length.
    /// </summary>
    [SerializeField]    private SpaceRaceSpace[]    m_AlternateSpaceRaceSpaces       = null;

    [SerializeField]    private GameObject          m_Result_VP_Display     = null;
    [SerializeField]    private GameObject          m_Result_VP_Display_USSR    = null;
    [SerializeField]    private Text                m_Result_VP_Text_USSR       = null;
    [SerializeField]    private GameObject          m_Result_VP_Display_USA     = null;
    [SerializeField]    private Text                m_Result_VP_Text_USA        = null;

    [SerializeField]    private GameObject          m_Results_DieRoll       = null;
    [SerializeField]    private GameObject          m_Results_DieRoll_Message       = null;
    [SerializeField]    private Text                m_Results_DieRoll_MessageText   = null;
    [SerializeField]    private GameObject          m_Results_DieRoll_DieDisplay    = null;
    /// <summary>
    /// Indexed by die face minus one, so faces 1 to 6 use entries 0 to 5.
    /// </summary>
    [SerializeField]    private Sprite[]            m_dieSprites                    = null;
    /// <summary>
    /// Tints the die image: blue for a US roll, red for a USSR roll.
    /// </summary>
    [SerializeField]    private Color               m_colorBlue;
    [SerializeField]    private Color               m_colorRed;

    [SerializeField]    private GameObject          m_Results_AutoSuccess       = null;

    [SerializeField]    private GameObject          m_USSR_Display          = null;
    [SerializeField]    private GameObject          m_USA_Display           = null;


    // Popup buttons
    [SerializeField]
    GameObject m_ActionButton_Cancel = null;
    [SerializeField]
    GameObject m_ActionButton_Check = null;
    [SerializeField]
    GameObject m_ActionButton_Roll = null;
    [SerializeField]
    GameObject m_ActionButton_DefconWarning = null;



    // Instance Variables:

    private TwilightCard m_ownedCard;     // instance of the card we created for the display
    /// <summary>
    /// Card given by the caller; this popup only moves it and never destroys it, and drops the
    /// reference once it has been sent elsewhere.
    /// </summary>
    private TwilightCard m_animateCard;   // card to animate

    /// <summary>
    /// Pending victory points from a successful roll, set by UpdateDisplay and consumed once by
    /// OnActionButtonCheck. Zero means nothing to animate.
    /// </summary>
    private int m_ResultVictoryPoints = 0;
    /// <summary>
    /// Chooses which side's VP display and sign OnActionButtonCheck uses.
    /// </summary>
    private bool m_bResultVPForUSA = false;

    // Methods:

    // Popup overrides

    override public void ActivatePopup()
    {
        // Only makes the object visible; content and buttons come from UpdateDisplay.
        gameObject.SetActive( true );
    }

    override public void DismissPopup()
    {
        HidePopupButtons();
        // Reset destroys any temporary card and clears pending VP before the object is
        // deactivated, so nothing carries into the next showing.
        Reset();
        gameObject.SetActive( false );
    }

    /// <summary>
    /// The re-enabling checks for FORCE_COMMIT and FORCE_RESULTS come after the hiding checks. When
    /// both kinds of bit are set, Roll or Check ends up visible.
    /// </summary>
    override public void HandleTutorialFlags( uint tutorialFlags )
    {
        // sets which buttons to show based on Tutorial flags
        if( 0 != (tutorialFlags & (uint)ETutorialFlags.BLOCK_ALTERNATIVE) )
        {
            if( null != m_ActionButton_Cancel ) m_ActionButton_Cancel.SetActive( false );
        }
        if( 0 != (tutorialFlags & (uint)ETutorialFlags.BLOCK_COMMIT ) )
        {
            if( null != m_ActionButton_Roll ) m_ActionButton_Roll.SetActive( false );
            // Every branch in this class that touches the DEFCON warning button sets it inactive.
            if( null != m_ActionButton_DefconWarning ) m_ActionButton_DefconWarning.SetActive( false );
        }
        if( 0 != (tutorialFlags & (uint)ETutorialFlags.BLOCK_RESULTS ) )
        {
            if( null != m_ActionButton_Check ) m_ActionButton_Check.SetActive( false );
            if( null != m_ActionButton_DefconWarning ) m_ActionButton_DefconWarning.SetActive( false );
        }
        if( 0 != (tutorialFlags & (uint)ETutorialFlags.FORCE_COMMIT ) )
        {
            if( null != m_ActionButton_Roll ) m_ActionButton_Roll.SetActive( true );
            if( null != m_ActionButton_DefconWarning ) m_ActionButton_DefconWarning.SetActive( false );
        }
        if( 0 != (tutorialFlags & (uint)ETutorialFlags.FORCE_RESULTS ) )
        {
            if( null != m_ActionButton_Check ) m_ActionButton_Check.SetActive( true );
            if( null != m_ActionButton_DefconWarning ) m_ActionButton_DefconWarning.SetActive( false );
        }
    }

    // popup button functions

    public void HidePopupButtons()
    {
        // Null checks let any button be left unassigned in the inspector.
        if( null != m_ActionButton_Cancel ) m_ActionButton_Cancel.SetActive( false );
        if( null != m_ActionButton_Check ) m_ActionButton_Check.SetActive( false );
        if( null != m_ActionButton_Roll ) m_ActionButton_Roll.SetActive( false );
        if( null != m_ActionButton_DefconWarning ) m_ActionButton_DefconWarning.SetActive( false );
    }

    public void ShowPopupButtons( bool bIsResult )
    {
        // After a roll only Check is offered. Before a roll, Cancel and Roll are offered.
        if( bIsResult )
        {
            if( null != m_ActionButton_Check ) m_ActionButton_Check.SetActive( true );
            if( null != m_ActionButton_Cancel ) m_ActionButton_Cancel.SetActive( false );
            if( null != m_ActionButton_Roll ) m_ActionButton_Roll.SetActive( false );
            if( null != m_ActionButton_DefconWarning ) m_ActionButton_DefconWarning.SetActive( false );
        }
        else
        {
            if( null != m_ActionButton_Cancel ) m_ActionButton_Cancel.SetActive( true );
            if( null != m_ActionButton_Roll ) m_ActionButton_Roll.SetActive( true );
            if( null != m_ActionButton_DefconWarning ) m_ActionButton_DefconWarning.SetActive( false );
            if( null != m_ActionButton_Check ) m_ActionButton_Check.SetActive( false );
        }
    }

    override public void OnActionButtonCancel()
    {
        if( null != m_animateCard )
        {
            // The card's definition index identifies which entry to pop from the game world's
            // resolve stack, undoing the play.
            int cardDefinitionIndex = m_animateCard.GetComponent<TwilightCard>().DefinitionIndex;
            TwilightStruggle twilightStruggle = GameObject.Find( "/TwilightStruggle" ).GetComponent<TwilightStruggle>();
            twilightStruggle.m_GameWorld.PopResolveCard( (ECard)cardDefinitionIndex );

            // A cancelled card animates back to the local player's hand tray, whereas a roll sends
            // it to the resolving tray.
            AnimationLocator returnToPlace = twilightStruggle.m_LocalPlayerHandTray;
                
            if ( null != returnToPlace)
            {
                AnimateObject toAnimate = m_animateCard.GetComponent< AnimateObject >();
                if ( null != toAnimate)
                {
                    AnimationManager animManager = toAnimate.GetAnimationManager();
                    if ( null != animManager)
                    {
                        animManager.StartAnimationToLocator( toAnimate, returnToPlace, 0, null, 0.0f );
                    }
                }
            }
            // Cleared so Reset or a later cancel does not animate or pop the same card again.
            m_animateCard = null;
        }

        // The cancel option is chosen only if the game currently offers it; either way the popup
        // closes.
        if( GameOptions.IsSelectableHint( (int)EAction.EACTION_SP_SPACE_RACE_CANCEL ) )
        {
            GameOptions.SelectOptionByHint( (int)EAction.EACTION_SP_SPACE_RACE_CANCEL );
        }
        m_PopupManager.SetPopup( EPopups.NONE );
    }

    override public void OnActionButtonCheck()
    {
        // Positive VP are animated toward the US display and negated for the USSR. For example, 2
        // VP won by the USSR is animated as -2.
        if( m_ResultVictoryPoints != 0 )
        {
            TwilightStruggle twilightStruggle = GameObject.Find( "/TwilightStruggle" ).GetComponent<TwilightStruggle>();
            if( null != twilightStruggle )
            {
                if( m_bResultVPForUSA )
                {
                    twilightStruggle.StartAnimationVictoryPoints( m_ResultVictoryPoints, m_Result_VP_Display_USA );
                }
                else
                {
                    twilightStruggle.StartAnimationVictoryPoints( -m_ResultVictoryPoints, m_Result_VP_Display_USSR );
                }
            }
            // Zeroed after the animation starts so a repeated Check cannot award the same points
            // twice.
            m_ResultVictoryPoints = 0;
            m_bResultVPForUSA = false;
        }
        m_PopupManager.SetPopup( EPopups.NONE );
        // The HUD track is found by absolute scene path and told to redraw, so it matches the
        // levels after the popup closes.
        GameObject hud = GameObject.Find( "/uGui_HUD/HUD_Upper/SpaceRace" );
        HUD_SpaceRaceTrack hudSpaceRaceTrack = hud.GetComponent( typeof( HUD_SpaceRaceTrack ) ) as HUD_SpaceRaceTrack;
        hudSpaceRaceTrack.SetNeedsUpdate();
    }

    override public void OnActionButtonRoll()
    {
        if( null != m_animateCard )
        {
            // Unlike cancel, the card is not popped from the resolve stack here; it moves to the
            // resolving tray and stays in play.
            TwilightStruggle twilightStruggle = GameObject.Find( "/TwilightStruggle" ).GetComponent<TwilightStruggle>();
            AnimationLocator returnToPlace = twilightStruggle.m_ResolvingCardsTray;
            if ( null != returnToPlace)
            {
                // Animate the card's rise away from the viewer...
                AnimateObject toAnimate = m_animateCard.GetComponent< AnimateObject >();
                if ( null != toAnimate)
                {
                    AnimationManager animManager = toAnimate.GetAnimationManager();
                    if ( null != animManager)
                    {
                        animManager.StartAnimationToLocator( toAnimate, returnToPlace, 0, null, 0.0f );
                    }
                }
            }

            m_animateCard = null;
        }

        // The roll option is submitted only when selectable. The die result later comes back
        // through UpdateDisplay with a nonzero roll.
        if( GameOptions.IsSelectableHint( (int)EAction.EACTION_SP_SPACE_RACE_ROLL ) )
        {
            GameOptions.SelectOptionByHint( (int)EAction.EACTION_SP_SPACE_RACE_ROLL );
        }
        m_PopupManager.SetPopup( EPopups.NONE );
    }

    public void Reset()
    {
        // ReturnCard destroys only the temporary card. The caller's animated card is just
        // forgotten, not moved.
        ReturnCard();
        m_animateCard = null;
        m_ResultVictoryPoints = 0;
        m_bResultVPForUSA = false;
    }

    // Instance functions:
    public void DisplaySingle( int dieResult, bool bIsUSA, string message )
    {
        // Update the die and message
        if( null != m_Results_DieRoll_DieDisplay )
        {
            m_Results_DieRoll_DieDisplay.SetActive( true );
            // Only faces 1 to 6 change the sprite and tint. Other values still activate the die
            // object but leave its previous image.
            if ( 0 < dieResult && 7 > dieResult )
            {
                Image image = m_Results_DieRoll_DieDisplay.GetComponent<Image>();
                image.color = bIsUSA ? m_colorBlue : m_colorRed;
                image.sprite = m_dieSprites[ dieResult - 1 ];
            }
        }
        if( null != m_Results_DieRoll_Message )
        {
            // An empty message hides the message panel while still writing the empty text.
            m_Results_DieRoll_Message.SetActive( 0 < message.Length );
        }
        if( null != m_Results_DieRoll_MessageText )
        {
            m_Results_DieRoll_MessageText.text = message;
        }
    }

    /// <summary>
    /// rollResult 0 means no roll yet and shows Roll/Cancel. Any other value shows a result with
    /// Check, and 7 or more counts as an automatic success.
    /// </summary>
    public void UpdateDisplay( int currentPlayerID, int playedCardNumber, TwilightCard animateCard, int rollResult )
    {
        // Cleared first so a result from an earlier display is never animated for this one.
        m_ResultVictoryPoints = 0;
        m_bResultVPForUSA = false;
        TwilightStruggle twilightStruggle = GameObject.Find( "/TwilightStruggle" ).GetComponent<TwilightStruggle>();

        ShowPopupButtons( 0 != rollResult );

        byte[] dataBuffer = new byte[ k_maxDataSize ];
        // Pinning keeps the buffer at a fixed address while native code writes into it through
        // ptrData. The handle is released at the end of the method.
        GCHandle handle = GCHandle.Alloc( dataBuffer, GCHandleType.Pinned );
        IntPtr ptrData = handle.AddrOfPinnedObject();

        TwilightLib.GetGamePlayerSpaceRaceState( currentPlayerID, ptrData, k_maxDataSize );

        // Copies the struct out of the buffer, so gps no longer depends on the buffer afterwards.
        GamePlayerSpaceRaceState gps = (GamePlayerSpaceRaceState)Marshal.PtrToStructure( ptrData, typeof( GamePlayerSpaceRaceState ) );
        // The space race sound is skipped only when showing a roll result by the local player's
        // own superpower. An opponent's roll gets this sound plus the success or failure sound.
        if( ( 0 == rollResult )
            || ( twilightStruggle.m_GameWorld.GetSuperpowerFromPlayerID( gps.space_race_player_index ) != GameWorld.m_LocalPlayerSuperpower ))
        {
            twilightStruggle.m_musicHandler.PlaySoundEffect( SoundEffects.SpaceRace);
        }

        // The side comes from the space race player in the returned state, not from
        // currentPlayerID. All track and ability fields below are read relative to that player.
        bool isUSA = twilightStruggle.m_GameWorld.GetSuperpowerFromPlayerID( gps.space_race_player_index ) == EPlayer.US;

        Colorize( isUSA );
        
        if( null != m_USSR_Display ) m_USSR_Display.SetActive( !isUSA );
        if( null != m_USA_Display ) m_USA_Display.SetActive( isUSA );

        // With a supplied card, that card animates to the locator under its own animation manager.
        // Without one, a temporary copy of the played card is created and owned here.
        if ( null != animateCard)
        {
            m_animateCard = animateCard;
            if ( null != m_cardLocator )
            {
                // play the card.
                AnimateObject toAnimate = m_animateCard.GetComponent< AnimateObject >();
                if ( null != toAnimate)
                {
                    AnimationManager animManager = toAnimate.GetAnimationManager();
                    if ( null != animManager)
                    {
                        m_cardLocator.SetAnimationManager( animManager );
                        animManager.StartAnimationToLocator( toAnimate, m_cardLocator, 0, null, 0.0f );
                    }
                }
            }
        }
        else
        {
            TwilightCardManager cardManager = twilightStruggle.gameObject.GetComponent< TwilightCardManager >();
            // The card manager index is the played card number shifted by
            // CARD_DEFINE_ECARD_OFFSET.
            GameObject newCard = cardManager.CreateTemporaryCard( (int)CardDefinitions.ECardOffset.CARD_DEFINE_ECARD_OFFSET + playedCardNumber );
            m_ownedCard = newCard.GetComponent< TwilightCard >();
            if( null != m_ownedCard ) m_ownedCard.MakeFacedown( false );

            if ( null != m_cardLocator )
            {
                m_cardLocator.PlaceAnimateObject( newCard.GetComponent< AnimateObject >(), true, false, false);
            }
            newCard.SetActive(true);
        }

        int US_Track;
        int USSR_Track;

        // current_level belongs to the space race player and opponent_level to the other side, so
        // the pair is swapped for a USSR player.
        if( isUSA )
        {
            US_Track = gps.space_race_current_level;
            USSR_Track = gps.space_race_opponent_level;
        }
        else
        {
            USSR_Track = gps.space_race_current_level;
            US_Track = gps.space_race_opponent_level;
        }

        if( 0 != rollResult )
        {
            // Success means the roll is at most the required roll, or 7 and above. For example,
            // with a required roll of 3, rolls of 1 to 3 succeed, 4 to 6 fail, and 7 always
            // succeeds.
            bool success = (rollResult <= gps.space_race_required_roll) || (rollResult >= 7);
            // VP appear only on a success that carries a nonzero advance award; automatic
            // successes qualify too.
            if( success && ( 0 != gps.space_race_advance_victory_points ))
            {
                m_ResultVictoryPoints = gps.space_race_advance_victory_points;
                m_bResultVPForUSA = isUSA;

                if( null != m_Result_VP_Display ) m_Result_VP_Display.SetActive( true );
                if( isUSA )
                {
                    if( null != m_Result_VP_Display_USSR ) m_Result_VP_Display_USSR.SetActive( false );
                    if( null != m_Result_VP_Display_USA ) m_Result_VP_Display_USA.SetActive( true );
                    if( null != m_Result_VP_Text_USA ) m_Result_VP_Text_USA.text = gps.space_race_advance_victory_points.ToString();
                }
                else
                {
                    if( null != m_Result_VP_Display_USA ) m_Result_VP_Display_USA.SetActive( false );
                    if( null != m_Result_VP_Display_USSR ) m_Result_VP_Display_USSR.SetActive( true );
                    if( null != m_Result_VP_Text_USSR ) m_Result_VP_Text_USSR.text = gps.space_race_advance_victory_points.ToString();
                }
            }
            else
            {
                if( null != m_Result_VP_Display ) m_Result_VP_Display.SetActive( false );
            }

            // display the result of the roll:

            if( 7 <= rollResult )
            {
                if( null != m_Results_DieRoll ) m_Results_DieRoll.SetActive( false );
                if( null != m_Results_AutoSuccess ) m_Results_AutoSuccess.SetActive( true );
            }
            else
            {
                if( null != m_Results_AutoSuccess ) m_Results_AutoSuccess.SetActive( false );
                if( null != m_Results_DieRoll ) m_Results_DieRoll.SetActive( true );

                string message;
                if( success )
                {
                    twilightStruggle.m_musicHandler.PlaySoundEffect( SoundEffects.DieRollSuccess );
                    message = "SUCCESS!";
                    // A die success moves the roller's marker to space_race_next_level, so the
                    // track shows the post-roll position.
                    if (isUSA ) US_Track = gps.space_race_next_level;
                    else USSR_Track = gps.space_race_next_level;
                }
                else
                {
                    twilightStruggle.m_musicHandler.PlaySoundEffect( SoundEffects.DieRollFailure );
                    message = "FAILURE...";
                }
                DisplaySingle( rollResult, isUSA, message );
            }
        }
        else
        {
            if( null != m_Result_VP_Display ) m_Result_VP_Display.SetActive( false );
            if( null != m_Results_DieRoll ) m_Results_DieRoll.SetActive( false );
            if( null != m_Results_AutoSuccess ) m_Results_AutoSuccess.SetActive( false );
        }
        // When bit value 8u of additionalCardFlags is set, the alternate track is used, and
        // used-ability marks come from the state fields.
        if( 0 != ( twilightStruggle.m_GameWorld.m_GameParameters.additionalCardFlags & 8u ))
        {
            // managed list for who can use Coup reroll/influence reduction
            if( null != m_StandardTrack ) m_StandardTrack.SetActive( false );
            if( null != m_AlternateTrack ) m_AlternateTrack.SetActive( true );

            // One flag per alternate space, all false by default. Only indices 4 and 6 are ever
            // set.
            bool [] USSR_active = new bool[ m_AlternateSpaceRaceSpaces.Length ];
            bool [] USA_active = new bool[ m_AlternateSpaceRaceSpaces.Length ];
            for( int r = 0; r < m_AlternateSpaceRaceSpaces.Length; ++r )
            {
                USSR_active[r] = false;
                USA_active[r] = false;
            }
            // player_* fields describe the space race player and opponent_* the other side. For a
            // US roller the USSR marks therefore read opponent fields, and the reverse below.
            if( isUSA )
            {
                // Only the leading side can get a mark, and only at 4 or 6 when it is at or past
                // that space and the trailing side is below it. For example, US 5 and USSR 2 mark
                // only USA index 4; equal levels mark nothing.
                if( USSR_Track > US_Track )
                {
                    if( USSR_Track >= 4 )
                    {
                        if( US_Track < 4 )
                        {
                            // True means the recorded use flag is nonzero, so the used marker
                            // shows over that ability space.
                            USSR_active[4] = (0 != gps.opponent_used_coup_reroll );
                        }

                        if(( USSR_Track >= 6 )
                            && ( US_Track < 6 ))
                        {
                            USSR_active[6] = (0 != gps.opponent_used_influence_reduction );
                        }
                    }
                }
                else if( US_Track > USSR_Track )
                {
                    if( US_Track >= 4 )
                    {
                        if( USSR_Track < 4 )
                        {
                            USA_active[4] = (0 != gps.player_used_coup_reroll );
                        }

                        if( ( US_Track >= 6 )
                            && ( USSR_Track < 6 ))
                        {
                            USA_active[6] = (0 != gps.player_used_influence_reduction );
                        }
                    }
                }
            }
            else
            {
                if( USSR_Track > US_Track )
                {
                    if( USSR_Track >= 4 )
                    {
                        if( US_Track < 4 )
                        {
                            USSR_active[4] = (0 != gps.player_used_coup_reroll );
                        }

                        if(( USSR_Track >= 6 )
                            && ( US_Track < 6 ))
                        {
                            USSR_active[6] = (0 != gps.player_used_influence_reduction );
                        }
                    }
                }
                else if( US_Track > USSR_Track )
                {
                    if( US_Track >= 4 )
                    {
                        if( USSR_Track < 4 )
                        {
                            USA_active[4] = (0 != gps.opponent_used_coup_reroll );
                        }

                        if( ( US_Track >= 6 )
                            && ( USSR_Track < 6 ))
                        {
                            USA_active[6] = (0 != gps.opponent_used_influence_reduction );
                        }
                    }
                }
            }

            
            // For example, with US 3 and USSR 5, index 3 shows the US marker, index 5 the USSR
            // marker, and indices 4 and 5 show active USSR abilities. Equal levels show Both at
            // that index and no active abilities.
            for( int i = 0; i < m_AlternateSpaceRaceSpaces.Length; ++i )
            {
                if( null != m_AlternateSpaceRaceSpaces[i].Both ) m_AlternateSpaceRaceSpaces[i].Both.SetActive( (i == US_Track) && (i== USSR_Track) );
                if( null != m_AlternateSpaceRaceSpaces[i].USA ) m_AlternateSpaceRaceSpaces[i].USA.SetActive( (i == US_Track) && (i != USSR_Track) );
                if( null != m_AlternateSpaceRaceSpaces[i].USSR ) m_AlternateSpaceRaceSpaces[i].USSR.SetActive( (i == USSR_Track) && (i != US_Track));
            
                if( null != m_AlternateSpaceRaceSpaces[i].ActiveAbilityUSSR ) m_AlternateSpaceRaceSpaces[i].ActiveAbilityUSSR.SetActive( (i <= USSR_Track) && ( i > US_Track) );
                if( null != m_AlternateSpaceRaceSpaces[i].ActiveAbilityUSA )  m_AlternateSpaceRaceSpaces[i].ActiveAbilityUSA.SetActive( (i <= US_Track) && ( i > USSR_Track) );

                if( null != m_AlternateSpaceRaceSpaces[i].AbilityUsedUSSR ) m_AlternateSpaceRaceSpaces[i].AbilityUsedUSSR.SetActive( USSR_active[i] );
                if( null != m_AlternateSpaceRaceSpaces[i].AbilityUsedUSA ) m_AlternateSpaceRaceSpaces[i].AbilityUsedUSA.SetActive( USA_active[i] );
            }
        }
        else
        {
            // everything is normal. Only 1 thing need be active
            if( null != m_AlternateTrack ) m_AlternateTrack.SetActive( false );
            if( null != m_StandardTrack ) m_StandardTrack.SetActive( true );

            // Same marker rules as the alternate track, but used-ability markers are always hidden
            // on the standard track.
            for( int i = 0; i < m_spaceRaceSpaces.Length; ++i )
            {
                if( null != m_spaceRaceSpaces[i].Both ) m_spaceRaceSpaces[i].Both.SetActive( (i == US_Track) && (i== USSR_Track) );
                if( null != m_spaceRaceSpaces[i].USA ) m_spaceRaceSpaces[i].USA.SetActive( (i == US_Track) && (i != USSR_Track) );
                if( null != m_spaceRaceSpaces[i].USSR ) m_spaceRaceSpaces[i].USSR.SetActive( (i == USSR_Track) && (i != US_Track));
            
                if( null != m_spaceRaceSpaces[i].ActiveAbilityUSSR ) m_spaceRaceSpaces[i].ActiveAbilityUSSR.SetActive( (i <= USSR_Track) && ( i > US_Track) );
                if( null != m_spaceRaceSpaces[i].ActiveAbilityUSA ) m_spaceRaceSpaces[i].ActiveAbilityUSA.SetActive( (i <= US_Track) && ( i > USSR_Track) );

                if( null != m_spaceRaceSpaces[i].AbilityUsedUSSR ) m_spaceRaceSpaces[i].AbilityUsedUSSR.SetActive( false );
                if( null != m_spaceRaceSpaces[i].AbilityUsedUSA ) m_spaceRaceSpaces[i].AbilityUsedUSA.SetActive( false );
            }
        }
        // Releases the pin so the buffer can be collected. The state was already copied into gps,
        // so nothing reads the buffer after this.
        handle.Free();
    }

    public void ReturnCard()
    {
        if( null != m_ownedCard )
        {
            // Only the temporary card from UpdateDisplay is stored here. It is destroyed at once
            // so it is gone before the popup deactivates or shows a new card.
            DestroyImmediate( m_ownedCard.gameObject );
            m_ownedCard = null;
        }
    }
}
