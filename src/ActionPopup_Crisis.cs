/*
 * Shows a crisis card being resolved: the crisis card in the middle, each superpower's statecraft
 * card in its own slot, optional modifiers for both sides, and the die roll with the final result.
 * On activation or rebuild it first points the shared animation and drag managers at this popup's
 * locators, arranged by which superpower the local player is. It then reads the current resolution
 * state from the native library and places the cards that state names. Result display, modifiers
 * and hiding of the opponent's card are driven by separate public calls, and closing plays an
 * animator transition that LateUpdate finishes by turning the object off.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using UnityEngine.UI;

public class ActionPopup_Crisis : Popup_Base
{
  /// <summary>
  /// Capacity in bytes of the buffer RebuildPopup hands to the native library; it is passed as the
  /// maximum the library may write.
  /// </summary>
  public const int k_maxDataSize = 256;

  [SerializeField]
  private DragTargetZone m_StatecraftTargetUSSR;
  [SerializeField]
  private AnimationLocator m_StatecraftLocatorUSSR;
  [SerializeField]
  private AnimationLocator m_DiscardLocatorUSSR;
  [SerializeField]
  private DragTargetZone m_StatecraftTargetUS;
  [SerializeField]
  private AnimationLocator m_StatecraftLocatorUS;
  [SerializeField]
  private AnimationLocator m_DiscardLocatorUS;
  [SerializeField]
  private AnimationLocator m_CrisisCardLocator;

  [SerializeField]
  private GameObject m_ModifierDisplayUSSR;
  [SerializeField]
  private Text m_ModifierTextUSSR;
  [SerializeField]
  private GameObject m_ModifierDisplayUS;
  [SerializeField]
  private Text m_ModifierTextUS;
  [SerializeField]
  private GameObject m_ResultDisplay;
  [SerializeField]
  private Image m_ResultDie;
  [SerializeField]
  private Text m_ResultValue;
  public Text m_titleText;

  public Sprite[] m_dieSprites;
  [SerializeField]
  private GameObject m_ActionButton_Check;
  [SerializeField]
  private GameObject m_buttonSpacer;

  public Animator m_animator;

  /// <summary>
  /// Crisis card currently placed in the popup; SetResolveCrisisCard deactivates it before adopting
  /// a new one, and DisplayCrisisCardResult forwards the final result to it.
  /// </summary>
  private TwilightCard m_CurrentCrisisCard;

  /// <summary>
  /// Mirrors the animator's IsHidden flag so GetIsHidden can answer without querying the animator.
  /// </summary>
  private bool m_bIsHidden;

  /// <summary>
  /// Registers this popup's locators with the shared managers: the crisis locator under 15, each
  /// side's statecraft locator under 13 and discard locator under 14, keyed by the local player's
  /// or the opponent's instance ID, and the local side's statecraft target as drag zone 12. The
  /// local statecraft locator is made visible and the opponent's hidden. If the local superpower is
  /// neither USSR nor US, only the crisis locator is registered.
  /// </summary>
  private void UpdateAnimationLocators()
  {
      TwilightStruggle twilight_struggle = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
      this.Colorize( GameWorld.m_LocalPlayerSuperpower == EPlayer.US );
      AnimationManager animation_manager = twilight_struggle.GetAnimationManager();
      DragManager drag_manager = twilight_struggle.GetDragManager();
      if( m_CrisisCardLocator != null )
      {
          animation_manager.SetAnimationLocator( 15, 0, m_CrisisCardLocator );
      }
      // The two branches mirror each other: which physical slot counts as local depends on the
      // local superpower, so switching sides switches which locator is keyed by the player ID and
      // which by the opponent ID.
      if( GameWorld.m_LocalPlayerSuperpower == EPlayer.USSR )
      {
          if( drag_manager != null )
          {
              drag_manager.m_DragTargetZones[ 12 ] = m_StatecraftTargetUSSR;
          }
          if( m_StatecraftLocatorUSSR != null )
          {
              TwilightAnimationLocator twilight_locator = m_StatecraftLocatorUSSR.GetComponent<TwilightAnimationLocator>();
              if( twilight_locator != null )
              {
                  twilight_locator.SetVisibleToLocalPlayer( true );
                  animation_manager.SetAnimationLocator( 13, twilight_struggle.GetLocalPlayerInstanceID(), twilight_locator );
              }
          }
          if( m_DiscardLocatorUSSR != null )
          {
              TwilightAnimationLocator twilight_locator = m_DiscardLocatorUSSR.GetComponent<TwilightAnimationLocator>();
              if( twilight_locator != null )
              {
                  animation_manager.SetAnimationLocator( 14, twilight_struggle.GetLocalPlayerInstanceID(), twilight_locator );
              }
          }
          if( m_StatecraftLocatorUS != null )
          {
              TwilightAnimationLocator twilight_locator = m_StatecraftLocatorUS.GetComponent<TwilightAnimationLocator>();
              if( twilight_locator != null )
              {
                  twilight_locator.SetVisibleToLocalPlayer( false );
                  animation_manager.SetAnimationLocator( 13, twilight_struggle.GetLocalOpponentInstanceID(), twilight_locator );
              }
          }
          if( m_DiscardLocatorUS != null )
          {
              TwilightAnimationLocator twilight_locator = m_DiscardLocatorUS.GetComponent<TwilightAnimationLocator>();
              if( twilight_locator != null )
              {
                  animation_manager.SetAnimationLocator( 14, twilight_struggle.GetLocalOpponentInstanceID(), twilight_locator );
              }
          }
      }
      else if( GameWorld.m_LocalPlayerSuperpower == EPlayer.US )
      {
          if( drag_manager != null )
          {
              drag_manager.m_DragTargetZones[ 12 ] = m_StatecraftTargetUS;
          }
          if( m_StatecraftLocatorUS != null )
          {
              TwilightAnimationLocator twilight_locator = m_StatecraftLocatorUS.GetComponent<TwilightAnimationLocator>();
              if( twilight_locator != null )
              {
                  twilight_locator.SetVisibleToLocalPlayer( true );
                  animation_manager.SetAnimationLocator( 13, twilight_struggle.GetLocalPlayerInstanceID(), twilight_locator );
              }
          }
          if( m_DiscardLocatorUS != null )
          {
              TwilightAnimationLocator twilight_locator = m_DiscardLocatorUS.GetComponent<TwilightAnimationLocator>();
              if( twilight_locator != null )
              {
                  animation_manager.SetAnimationLocator( 14, twilight_struggle.GetLocalPlayerInstanceID(), twilight_locator );
              }
          }
          if( m_StatecraftLocatorUSSR != null )
          {
              TwilightAnimationLocator twilight_locator = m_StatecraftLocatorUSSR.GetComponent<TwilightAnimationLocator>();
              if( twilight_locator != null )
              {
                  twilight_locator.SetVisibleToLocalPlayer( false );
                  animation_manager.SetAnimationLocator( 13, twilight_struggle.GetLocalOpponentInstanceID(), twilight_locator );
              }
          }
          if( m_DiscardLocatorUSSR != null )
          {
              TwilightAnimationLocator twilight_locator = m_DiscardLocatorUSSR.GetComponent<TwilightAnimationLocator>();
              if( twilight_locator != null )
              {
                  animation_manager.SetAnimationLocator( 14, twilight_struggle.GetLocalOpponentInstanceID(), twilight_locator );
              }
          }
      }
  }

  /// <summary>
  /// Returns the popup to its opening state: locators re-registered, the opponent's statecraft card
  /// hidden, and the modifier and result panels off until the resolution steps call their display
  /// methods.
  /// </summary>
  public override void ActivatePopup()
  {
    UpdateAnimationLocators();
    SetHiddenStatecraftCards(true);
    if( m_ModifierDisplayUSSR != null )
    {
        m_ModifierDisplayUSSR.SetActive( false );
    }
    if( m_ModifierDisplayUS != null )
    {
        m_ModifierDisplayUS.SetActive( false );
    }
    if( m_ResultDisplay != null )
    {
        m_ResultDisplay.SetActive( false );
    }
    SetActive(true);

  }

  /// <summary>
  /// Clears drag zone 12 first so nothing can still be dropped onto this popup's statecraft slot
  /// while it animates closed.
  /// </summary>
  public override void DismissPopup()
  {
      TwilightStruggle twilight_struggle = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
      DragManager drag_manager = twilight_struggle.GetDragManager();
      if( drag_manager != null )
      {
          drag_manager.m_DragTargetZones[ 12 ] = null;
      }
      HidePopupButtons();
      SetActive(false);
  }

  /// <summary>
  /// Both opening and closing keep the GameObject active so the animator can play the transition;
  /// when closing, LateUpdate deactivates the object once the animation has finished. Unhiding
  /// first means a popup that is closed while hidden animates out from its normal state.
  /// </summary>
  public void SetActive(bool bActive)
  {
    HidePopup(false);
    if (!bActive)
    {
      Reset();
    }
    this.gameObject.SetActive( true );
    m_animator.SetBool("IsOpen", bActive);
    m_animator.SetTrigger("InTrans");
    if (m_buttonSpacer != null && !bActive)
    {
      m_buttonSpacer.SetActive(false);
    }
  }

  /// <summary>
  /// Only changes the animator and local state; SetHideValue is the path that also informs the
  /// popup manager. The button spacer is visible exactly while the popup is hidden.
  /// </summary>
  private void HidePopup(bool bIsHidden)
  {
    m_animator.SetBool("IsHidden", bIsHidden);
    m_bIsHidden = bIsHidden;
    if (m_buttonSpacer != null)
    {
      m_buttonSpacer.SetActive(bIsHidden);
    }
  }

  /// <summary>
  /// The popup manager must accept the hide or restore first; when it refuses, the popup's own
  /// state is left unchanged so the two stay in agreement.
  /// </summary>
  public void SetHideValue(bool bIsHidden)
  {
    if (bIsHidden)
    {
      if (!m_PopupManager.HideActivePopup(this))
      {
        return;
      }
    }
    else
    {
      if (!m_PopupManager.RestoreHiddenPopup(this))
      {
        return;
      }
    }
    HidePopup(bIsHidden);
  }

  public override bool GetIsHidden()
  {
    return m_bIsHidden;
  }

  /// <summary>
  /// Re-reads the resolution state from the native library and places the crisis and statecraft
  /// cards it names. A returned size of 0 means there is no state, and the method returns after
  /// re-registering the locators, leaving the displayed cards as they were.
  /// </summary>
  public override void RebuildPopup()
  {
      UpdateAnimationLocators();
      // The buffer is pinned so the native call can write through a fixed address; each exit path
      // frees the handle so the array does not stay pinned.
      byte[] resolution_state = new byte[ k_maxDataSize ];
      GCHandle handle = GCHandle.Alloc( resolution_state, GCHandleType.Pinned );
      IntPtr data_addr = handle.AddrOfPinnedObject();
      int data_size = TwilightLib.GetCrisisCardResolutionState( data_addr, k_maxDataSize );

      if( data_size == 0 )
      {
          handle.Free();
          return;
      }

    // Decodes the structure from the start of the pinned buffer that the native call filled.
    GameData.CrisisCardResolutionState crisis_resolve = (GameData.CrisisCardResolutionState)Marshal.PtrToStructure( data_addr, typeof( GameData.CrisisCardResolutionState ) );

    TwilightStruggle twilight_struggle = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
    TwilightCardManager card_manager = twilight_struggle.GetComponent<TwilightCardManager>();
    TwilightCard crisis_card = null;
    // An instance ID of 0 means no card; null is then passed to SetResolveCrisisCard, which only
    // clears any previous crisis card.
    if( crisis_resolve.crisis_card_instance_id != 0 )
    {
      GameObject crisis_go = card_manager.GetCardFromInstanceID( crisis_resolve.crisis_card_instance_id, false );
      if( crisis_go != null )
      {
        crisis_card = crisis_go.GetComponent<TwilightCard>();
      }
    }

    SetResolveCrisisCard( crisis_card );

    // Each statecraft card is activated and placed only when both the card and its locator exist;
    // a missing locator leaves the card untouched.
    if( crisis_resolve.statecraft_card_ussr != 0 )
    {
      GameObject statecraft_go = card_manager.GetCardFromInstanceID( crisis_resolve.statecraft_card_ussr, false );
      if( statecraft_go != null )
      {
        if( m_StatecraftLocatorUSSR != null )
        {
          statecraft_go.SetActive( true );
          m_StatecraftLocatorUSSR.PlaceAnimateObject( statecraft_go.GetComponent<AnimateObject>(), true, false, false );
        }
      }
    }
    if( crisis_resolve.statecraft_card_usa != 0 )
    {
      GameObject statecraft_go = card_manager.GetCardFromInstanceID( crisis_resolve.statecraft_card_usa, false );
      if( statecraft_go != null )
      {
        if( m_StatecraftLocatorUS != null )
        {
          statecraft_go.SetActive( true );
          m_StatecraftLocatorUS.PlaceAnimateObject( statecraft_go.GetComponent<AnimateObject>(), true, false, false );
        }
      }
    }

    // The opponent's card stays hidden until the state's revealed flag is non-zero; the local
    // player's own card is always visible.
    SetHiddenStatecraftCards( crisis_resolve.statecraft_cards_revealed == 0 );

    handle.Free();
  }

  /// <summary>
  /// Holds back game updates while the Check button is showing, so play waits until the player
  /// acknowledges the result.
  /// </summary>
  public override bool BlockGameUpdate()
  {
    if (m_ActionButton_Check != null && m_ActionButton_Check.activeInHierarchy == true)
    {
      return true;
    }
    else
    {
      return false;
    }
  }

  public override void HandleTutorialFlags( uint tutorialFlags )
  {

  }

  public void HidePopupButtons()
  {
    if (m_ActionButton_Check != null)
    {
      m_ActionButton_Check.SetActive(false);
    }
  }

  
  public void ShowPopupButtons()
  {
    if (m_ActionButton_Check != null)
    {
      m_ActionButton_Check.SetActive(true);
    }
  }

  /// <summary>
  /// Only hides the result panel and the button; the popup itself stays open.
  /// </summary>
  public override void OnActionButtonCheck()
  {
      CleanupCrisisCardResult();
      HidePopupButtons();
  }

  /// <summary>
  /// Runs after animation updates: once the popup is marked closed and the InTrans trigger has been
  /// consumed, it waits until the current state's normalized time passes 1, meaning the closing
  /// clip has played through, and then turns the object off.
  /// </summary>
  public void LateUpdate()
  {
    if (m_animator.GetBool("IsOpen") == false && m_animator.GetBool("InTrans") == false)
    {
      if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f)
      {
        this.gameObject.SetActive(false);
      }
    }
  }

    /// <summary>
    /// Deactivates the previous crisis card before adopting the new one, so this popup shows at
    /// most one crisis card. The new card's result is cleared to 0, and it is placed in the locator
    /// only if it is not already active in the hierarchy, so a card already on screen is not moved.
    /// </summary>
    public void SetResolveCrisisCard( TwilightCard crisis_card )
    {
      if( m_CurrentCrisisCard != null )
      {
        m_CurrentCrisisCard.gameObject.SetActive( false );
        m_CurrentCrisisCard = null;
      }
      if( crisis_card == null )
      {
        return;
      }
      m_CurrentCrisisCard = crisis_card;
      crisis_card.SetActiveCrisisCardResult( 0 );
      if( !m_CurrentCrisisCard.gameObject.activeInHierarchy && m_CrisisCardLocator != null )
      {
        m_CurrentCrisisCard.gameObject.SetActive( true );
        m_CrisisCardLocator.PlaceAnimateObject( crisis_card.GetComponent<AnimateObject>(), true, false, false );
      }
      if( m_ResultDisplay != null )
      {
        m_ResultDisplay.SetActive( false );
      }
    }

    /// <summary>
    /// Visibility is set on each side's TwilightAnimationLocator: the local side is always visible,
    /// and the opponent's side is visible only when bHideOpponent is false.
    /// </summary>
    public void SetHiddenStatecraftCards( bool bHideOpponent )
    {
        if( GameWorld.m_LocalPlayerSuperpower == EPlayer.USSR )
        {
            if( m_StatecraftLocatorUSSR != null )
            {
                TwilightAnimationLocator twilight_locator = m_StatecraftLocatorUSSR.GetComponent< TwilightAnimationLocator >();
                if( twilight_locator != null )
                {
                    twilight_locator.SetVisibleToLocalPlayer( true );
                }
            }

            if( m_StatecraftLocatorUS != null )
            {
                TwilightAnimationLocator twilight_locator = m_StatecraftLocatorUS.GetComponent< TwilightAnimationLocator >();
                if( twilight_locator != null )
                {
                    twilight_locator.SetVisibleToLocalPlayer( !bHideOpponent );
                }
            }
        }
        else if( GameWorld.m_LocalPlayerSuperpower == EPlayer.US )
        {
            if( m_StatecraftLocatorUS != null )
            {
                TwilightAnimationLocator twilight_locator = m_StatecraftLocatorUS.GetComponent< TwilightAnimationLocator >();
                if( twilight_locator != null )
                {
                    twilight_locator.SetVisibleToLocalPlayer( true );
                }
            }

            if( m_StatecraftLocatorUSSR != null )
            {
                TwilightAnimationLocator twilight_locator = m_StatecraftLocatorUSSR.GetComponent< TwilightAnimationLocator >();
                if( twilight_locator != null )
                {
                    twilight_locator.SetVisibleToLocalPlayer( !bHideOpponent );
                }
            }
        }
    }

    /// <summary>
    /// The text is updated even when bDisplay is false, so showing the panel later displays the
    /// last modifier given.
    /// </summary>
    public void DisplayModifierUSSR( bool bDisplay, int modifier )
    {
        if( m_ModifierDisplayUSSR != null )
        {
            m_ModifierDisplayUSSR.SetActive( bDisplay );
        }
        if( m_ModifierTextUSSR != null )
        {
            m_ModifierTextUSSR.text = modifier.ToString();
        }
    }

    /// <summary>
    /// Same as the USSR version: the text is kept current even while the panel is hidden.
    /// </summary>
    public void DisplayModifierUS( bool bDisplay, int modifier )
    {
        if( m_ModifierDisplayUS != null )
        {
            m_ModifierDisplayUS.SetActive( bDisplay );
        }
        if( m_ModifierTextUS != null )
        {
            m_ModifierTextUS.text = modifier.ToString();
        }
    }

    /// <summary>
    /// A die_roll from 1 to 6 picks the sprite at index die_roll - 1, so a roll of 4 shows
    /// m_dieSprites[3]; any other value hides the die image, while the final result is still shown.
    /// m_dieSprites therefore needs at least six entries.
    /// </summary>
    public void DisplayCrisisCardResult( int die_roll, int final_result )
    {
        if( m_ResultDie != null )
        {
            if( die_roll >= 1 && die_roll <= 6 )
            {
                m_ResultDie.sprite = m_dieSprites[ die_roll - 1 ];
                m_ResultDie.gameObject.SetActive( true );
            }
            else
            {
                m_ResultDie.gameObject.SetActive( false );
            }
        }
        if( m_ResultValue != null )
        {
            m_ResultValue.text = final_result.ToString();
            m_ResultValue.gameObject.SetActive( true );
        }

        if( m_ResultDisplay != null )
        {
            m_ResultDisplay.SetActive( true );            
        }
        if( m_CurrentCrisisCard != null )
        {
            m_CurrentCrisisCard.SetActiveCrisisCardResult( final_result );        
        }

        // The Check button, and with it BlockGameUpdate, is enabled only once the splash screen's
        // load sequence is complete.
        if( m_ActionButton_Check != null )
        {
            m_ActionButton_Check.SetActive( LoadLevelSplashScreen.instance.IsLoadSequenceComplete() );
        }
    }

    public void CleanupCrisisCardResult()
    {
        if( m_ResultDisplay != null )
        {
            m_ResultDisplay.SetActive( false );
        }
    }

    public void Reset()
    {
    ReturnCard();
  }

  public void DisplaySingle( int dieResult, bool bIsUSA, string message )
  {
  }

  public void DisplayDouble( int dieResultUS, int dieResultUSSR, string message )
  {
  }

  public void UpdateDisplay( int currentPlayerID, int countryDefIndex, int rollResult )
  {
  }

  public void ReturnCard()
  {
  }

}
