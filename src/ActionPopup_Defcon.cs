/*
 * Lets the local player choose among five readiness buttons shown beside a face-up copy of the
 * played card, or shows a result that only needs a Check to confirm. Each button carries a hint,
 * and a zero hint marks the button unavailable and greys it out. UpdateDisplay sets the mode and
 * creates the temporary card, button presses record the selection, and the Check action sends the
 * chosen hint to GameOptions and closes the popup. Reset clears the hints, the selection and the
 * temporary card.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ActionPopup_Defcon : Popup_Base
{
  public AnimationLocator m_cardLocator;

  public GameObject m_USSR_Display;
  public GameObject m_USA_Display;

  public Animator m_animator;

  public Color m_colorActive;
  public Color m_colorInactive;

  [SerializeField]
  private GameObject m_ActionButton_Check;
  [SerializeField]
  private GameObject m_ActionButton_Hide;
  [SerializeField]
  private GameObject m_ButtonSpacer;

  private GameObject m_playedCard;
  [Serializable]
  public struct DefconButton
  {
    public Image Base;
    public GameObject Selected;
    public ushort hint;
  }
  public DefconButton[] m_defconButtons;

  /// <summary>
  /// -1 means no button is chosen; OnActionButtonCheck sends nothing in that state.
  /// </summary>
  private int m_selectedIndex = -1;
  /// <summary>
  /// True when UpdateDisplay received a result other than -1; Check then only closes the popup.
  /// </summary>
  private bool m_bDisplayingResult = false;

  private bool m_bIsHidden = false;

  public override void ActivatePopup()
  {
    SetActive(true);
  }

  public override void DismissPopup()
  {
    HidePopupButtons();
    Reset();
    SetActive(false);
  }

  public void HidePopupButtons()
  {
    if (m_ActionButton_Check != null)
    {
      m_ActionButton_Check.SetActive(false);
    }
    if (m_ActionButton_Hide != null)
    {
      m_ActionButton_Hide.SetActive(false);
    }
  }

  /// <summary>
  /// Check appears at once only when a result is shown; in choosing mode it appears on the first
  /// valid button press.
  /// </summary>
  public void ShowPopupButtons( bool bIsResult )
  {
    if (m_ActionButton_Check != null)
    {
      m_ActionButton_Check.SetActive(bIsResult);
    }
    if (m_ActionButton_Hide != null)
    {
      m_ActionButton_Hide.SetActive(true);
    }
  }

  public override void OnActionButtonCheck()
  {
    // Sends a hint only when choosing and a button was selected; the popup is closed in every
    // case.
    if( m_bDisplayingResult == false && m_selectedIndex != -1)
    {
        GameOptions.SelectOptionByHint( m_defconButtons[ m_selectedIndex ].hint );
    }

    m_PopupManager.SetPopup( EPopups.NONE );
  }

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

  public void SetActive(bool bActive)
  {
    HidePopup(false);
    if (!bActive)
    {
      Reset();
    }
    this.gameObject.SetActive(true);
    m_animator.SetBool("IsOpen", bActive);
    m_animator.SetTrigger("InTrans");
    if (m_ButtonSpacer != null && !bActive)
    {
      m_ButtonSpacer.SetActive(false);
    }
  }
  /// <summary>
  /// Loops over buttons 0 to 4, so m_defconButtons must hold at least five entries.
  /// </summary>
  public void Reset()
  {
    m_selectedIndex = -1;
        for( int b = 0; b < 5; b++ )
        {
            SetDefconButtonHint(b, 0);
            m_defconButtons[b].Selected.SetActive(false);
        }
    ReturnCard();
  }

  private void HidePopup(bool bIsHidden)
  {
    m_animator.SetBool("IsHidden", bIsHidden);
    m_bIsHidden = bIsHidden;
    if (m_ButtonSpacer != null)
    {
      m_ButtonSpacer.SetActive(bIsHidden);
    }
  }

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
  /// A hint of 0 marks the button unavailable and colours it m_colorInactive; any other value makes
  /// it selectable.
  /// </summary>
  public void SetDefconButtonHint(int index, ushort hint)
  {
    m_defconButtons[index].hint = hint;
    m_defconButtons[index].Base.color = hint == 0 ? m_colorInactive : m_colorActive;
  }

  /// <summary>
  /// Presses on unavailable buttons are ignored; otherwise only the pressed button shows its
  /// Selected marker.
  /// </summary>
  public void DefconButtonPressed(int index)
  {
    if (m_defconButtons[index].hint != 0)
    {
      m_selectedIndex = index;
      for (int i = 0; i < 5; i++)
      {
        m_defconButtons[i].Selected.SetActive(i == index);
      }
      if (m_ActionButton_Check != null)
      {
          m_ActionButton_Check.SetActive( true );
      }
    }
  }

  /// <summary>
  /// Shows the display for the local superpower, then creates the played card as a temporary card
  /// whose ID is offset by 100 (playedCardID 7 gives 107) and places it face up at m_cardLocator. A
  /// result of -1 puts the popup in choosing mode.
  /// </summary>
  public void UpdateDisplay( int playedCardID, int result, TwilightStruggle ts )
  {
      bool isUS = ts.m_GameWorld.GetSuperpowerFromPlayerID( ts.GetLocalPlayerIndex() ) == EPlayer.US;

      if( m_USSR_Display != null )
      {
          m_USSR_Display.SetActive(!isUS);
      }
      if( m_USA_Display != null )
      {
          m_USA_Display.SetActive(isUS);
      }

        ts.m_musicHandler.PlaySoundEffect( SoundEffects.OpenTray );

        m_bDisplayingResult = result != -1;
        m_selectedIndex = -1;

        ShowPopupButtons( m_bDisplayingResult );

        if( m_ButtonSpacer != null )
        {
            m_ButtonSpacer.SetActive( false );
        }

        TwilightCardManager card_manager = ts.gameObject.GetComponent<TwilightCardManager>();
        m_playedCard = card_manager.CreateTemporaryCard((int)CardDefinitions.ECardOffset.CARD_DEFINE_ECARD_OFFSET + playedCardID);
        TwilightCard twilight_card = m_playedCard.GetComponent<TwilightCard>();
        twilight_card.MakeFacedown(false);
        if (m_cardLocator != null)
        {
            m_cardLocator.PlaceAnimateObject(m_playedCard.GetComponent<AnimateObject>(), true, false, false);
        }

        m_playedCard.SetActive(true);
  }

  /// <summary>
  /// The temporary card is destroyed immediately rather than kept; Reset runs this on every close.
  /// </summary>
  public void ReturnCard()
  {
    if (m_playedCard != null)
    {
        DestroyImmediate(m_playedCard);
      m_playedCard = null;
    }
  }
}
