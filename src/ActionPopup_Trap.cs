/*
 * Shows the popup for a trap card's escape roll. It reads the trap state for a player from the
 * native TwilightLib, builds a temporary face-up copy of the trap card (and of the discarded card
 * when there is a result), and spaces out the card title. It then shows either the pending state
 * with its skip hints or the rolled die with a success or failure message. A result can be saved
 * with StoreResult and shown later by DisplayStoredResults. Opening and closing go through
 * SetActive, which drives the animator, and LateUpdate deactivates the object after the closing
 * animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;


public class ActionPopup_Trap : Popup_Base 
{
    /// <summary>
    /// Byte size of the pinned buffer that UpdateDisplay hands to the native trap-state query; the
    /// state is marshalled out of it.
    /// </summary>
    public const int k_maxDataSize = 256;

    public AnimationLocator m_cardLocator;
    public AnimationLocator m_discardCardLocator;

    public GameObject m_USSR_Display;
    public GameObject m_USA_Display;
    public GameObject m_buttonSpacer;
    public GameObject m_ShowButton;
    public GameObject m_ShowButtonBase;
    public GameObject m_ShowButtonBaseShadow;

    public Animator m_animator;
    public Text m_titleText;

    public GameObject m_rightSideResult;
    public GameObject m_blueDie;
    public GameObject m_redDie;
    public GameObject m_centerDie;
    public Color m_colorBlue;
    public Color m_colorRed;
    public Sprite[] m_dieSprites;
    public GameObject m_dieMessageObj;
    public Text m_dieMessage;
    public GameObject m_skipButton;
    public GameObject m_skipDisplay;

    [SerializeField] GameObject m_ActionButton_Check;

    /// <summary>
    /// Temporary card objects owned by this popup; ReturnCard destroys them and nulls the fields,
    /// so each new display starts without leftovers.
    /// </summary>
    private GameObject m_playedCard = null;
    private GameObject m_discardCard = null;
    private bool m_bIsHidden = false;
    /// <summary>
    /// Recomputed on every UpdateDisplay; m_bShowingSkipButton also keeps the show-button base and
    /// shadow visible in HidePopup while the popup is not hidden.
    /// </summary>
    private bool m_bShowingSkipDisplay;
    private bool m_bShowingSkipButton;
    /// <summary>
    /// Saved by StoreResult for DisplayStoredResults; whenever UpdateDisplay gets a non-zero roll
    /// it uses m_storedTrapData instead of querying the library.
    /// </summary>
    private int m_storedPlayerID;
    private int m_storedRoll;
    private GameData.PlayerTrapState m_storedTrapData;


    /// <summary>
    /// Goes through SetActive so the hidden state is cleared and the opening animation is
    /// triggered.
    /// </summary>
    public override void ActivatePopup()
    {
        this.SetActive(true);
    }

    public override void OnActionButtonCheck()
    {
        m_PopupManager.SetPopup(EPopups.NONE);
    }

    public override void DismissPopup()
    {
        // The early return matters because SetActive(false) reactivates the object to play the
        // closing animation, so a second dismiss would reopen an already closed popup.
        if (!base.gameObject.activeSelf)
        {
            return;
        }

        HidePopupButtons();
        ReturnCard(false);
        Reset();

        // The object stays active here while the closing animation plays; LateUpdate turns it off
        // afterwards.
        SetActive(false);
    }


    public void HidePopupButtons()
    {
        if (m_ActionButton_Check != null)
        {
            m_ActionButton_Check.SetActive(false);
        }
    }

    public void ShowPopupButtons(bool bIsResult)
    {
        if (m_ActionButton_Check != null)
        {
            m_ActionButton_Check.SetActive(bIsResult);
        }
    }
    
    public override bool GetIsHidden()
    {
        return m_bIsHidden;
    }

    public void LateUpdate()
    {
        // Runs only once both IsOpen and InTrans read false, then deactivates the object when the
        // current state on layer 0 has played past its end (normalized time above 1).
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
        // Opening or closing always restores the popup from the hidden state first.
        HidePopup(false);
        if (bActive == false)
        {
            Reset();
        }

        // Activated even when closing, because the animator has to run the closing animation on an
        // active object.
        this.gameObject.SetActive(true);
        m_animator.SetBool("IsOpen", bActive);
        m_animator.SetTrigger("InTrans");

        if (m_buttonSpacer != null && bActive == false)
            m_buttonSpacer.SetActive(false);
    }

    public void Reset()
    {
        ReturnCard(false);
    }

    private void HidePopup(bool bIsHidden)
    {
        m_animator.SetBool("IsHidden", bIsHidden);
        m_bIsHidden = bIsHidden;

        if(m_buttonSpacer != null)
            m_buttonSpacer.SetActive(bIsHidden);

        // The show button appears only while hidden; its base and shadow also stay up while the
        // skip button is offered, and the skip button itself shows only when not hidden.
        m_ShowButton.SetActive(bIsHidden);
        m_ShowButtonBase.SetActive(bIsHidden || m_bShowingSkipButton);
        m_ShowButtonBaseShadow.SetActive(bIsHidden || m_bShowingSkipButton);

        m_skipButton.SetActive(!bIsHidden && m_bShowingSkipButton);
    }

    public void SetHideValue(bool bIsHidden)
    {
        // The popup manager decides whether this popup may be hidden or restored; when it refuses,
        // nothing changes here.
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

    public void DisplaySingle(int dieResult, bool bIsUSA, string message)
    {
        m_blueDie.SetActive(false);
        m_redDie.SetActive(false);
        m_centerDie.SetActive(true);


        // Sprites are indexed from face 1, so a roll of 4 uses m_dieSprites[3]; values outside 1
        // to 6 leave the die image unchanged.
        if (dieResult > 0 && dieResult < 7)
        {
            Image dieImage = m_centerDie.GetComponent<Image>();
            dieImage.color = bIsUSA ? m_colorBlue : m_colorRed;

            dieImage.sprite = m_dieSprites[dieResult-1];
        }

        // An empty message hides the message object instead of showing blank text.
        if(message.Length > 0)
        {
            m_dieMessageObj.SetActive(true);
            m_dieMessage.text = message;
        }
        else
        {
            m_dieMessageObj.SetActive(false);
        }
    }

    public void StoreResult(int playerID, int roll, GameData.PlayerTrapState trapData)
    {
        m_storedPlayerID = playerID;
        m_storedRoll = roll;
        m_storedTrapData = trapData;
    }

    public void DisplayStoredResults()
    {
        // Only the player ID and roll are cleared afterwards; m_storedTrapData stays until the
        // next StoreResult.
        UpdateDisplay(m_storedPlayerID, m_storedRoll);
        m_storedRoll = 0;
        m_storedPlayerID = 0;
    }

    public void UpdateDisplay(int currentPlayerID, int rollResult)
    {
        // The check button appears only for a result (non-zero roll); both skip flags are cleared
        // here and set again only in the pending branch below.
        ShowPopupButtons(rollResult != 0);
        m_bShowingSkipDisplay = false;
        m_bShowingSkipButton = false;
        TwilightStruggle ts = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();

        ts.m_musicHandler.PlaySoundEffect(SoundEffects.OpenTray);


        // Pinned so the native call can write through a raw pointer; it is freed once the display
        // is built.
        byte[] buffer = new byte[ActionPopup_Trap.k_maxDataSize];
        GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
        System.IntPtr data_ptr = handle.AddrOfPinnedObject();

        // A player ID of -1 skips all trap content and only updates the skip widgets, which end up
        // hidden because both flags are false.
        if (currentPlayerID != -1)
        {
            GameData.PlayerTrapState trap;
            // A zero roll means the trap is still pending, so the current state is read from the
            // library; otherwise the data saved by StoreResult is used.
            if (rollResult == 0)
            {
                TwilightLib.GetGamePlayerTrapState(currentPlayerID, data_ptr, ActionPopup_Trap.k_maxDataSize);
                trap = (GameData.PlayerTrapState)Marshal.PtrToStructure(data_ptr, typeof(GameData.PlayerTrapState));
            }
            else
            {
                trap = m_storedTrapData;
            }

            // The side comes from the player who owns the trap, not from currentPlayerID.
            bool bIsUSA = ts.m_GameWorld.GetSuperpowerFromPlayerID(trap.trap_player_index) == EPlayer.US;
            Colorize(bIsUSA);


            if (m_USSR_Display != null)
                m_USSR_Display.SetActive(!bIsUSA);

            if (m_USA_Display != null)
                m_USA_Display.SetActive(bIsUSA);


            // The offset-adjusted ID is used only for the name lookup; the temporary card below is
            // built from the raw source ID.
            int card_id = trap.trap_source_id - (int)CardDefinitions.ECardOffset.CARD_DEFINE_ECARD_OFFSET;

            //Card Name
            string card_name = TwilightCardDefinitions.GetCardName(card_id);
            card_name = card_name.ToUpper();
            card_name = card_name.Replace("*", string.Empty);       //Remove all astrics
            string delim = " ";
            int titleCount = card_name.Length;
            // Each pass inserts a space after the next original character: "ABC" becomes "A BC",
            // then "A B C", and finally "A B C " with a trailing space.
            for (int i = 0; i < titleCount; ++i)
            {
                card_name = card_name.Insert((2 * i + 1), delim);
            }

            m_titleText.text = card_name;


            //Card Roll

            TwilightCardManager card_mgr = ts.gameObject.GetComponent<TwilightCardManager>();
            // Destroys any cards from a previous display before the new one is created.
            ReturnCard(false);
            m_playedCard = card_mgr.CreateTemporaryCard(trap.trap_source_id);
            TwilightCard card_obj = m_playedCard.GetComponent<TwilightCard>();
            card_obj.MakeFacedown(false);

            if (m_cardLocator != null)
            {
                m_cardLocator.PlaceAnimateObject(m_playedCard.GetComponent<AnimateObject>(), true, false, false);
            }
            m_playedCard.SetActive(true);


            if (rollResult != 0)
            {
                m_rightSideResult.SetActive(true);

                //Discard Card
                if (trap.trap_discard_card_id != 0)
                {
                    // A discard card ID of zero means nothing was discarded, so no second card is
                    // created.
                    m_discardCard = card_mgr.CreateTemporaryCard(trap.trap_discard_card_id);
                    TwilightCard discard_card_obj = m_discardCard.GetComponent<TwilightCard>();
                    discard_card_obj.MakeFacedown(false);

                    if (m_discardCardLocator != null)
                    {
                        m_discardCardLocator.PlaceAnimateObject(m_discardCard.GetComponent<AnimateObject>(), true, false, false);
                    }
                    m_discardCard.SetActive(true);
                }


                // A roll at or below the escape target succeeds: with a target of 4, a roll of 3
                // gives SUCCESS! and a roll of 5 gives FAILURE....
                string message = ((rollResult <= trap.trap_escape_roll_target) ? "SUCCESS!" : "FAILURE...");
                DisplaySingle(rollResult, bIsUSA, message);
            }
            else
            {
                m_rightSideResult.SetActive(false);
                // While pending, the skip button is offered when its hint option is selectable,
                // and the skip display appears only when none of the three listed hint options is
                // selectable.
                m_bShowingSkipButton = GameOptions.IsSelectableHint(41116);
                m_bShowingSkipDisplay = !GameOptions.IsSelectableHint(41108)    //X To Card
                    && !GameOptions.IsSelectableHint(41114)                     //Card To Discard
                    && !GameOptions.IsSelectableHint(41115);                    //Trap Card Title 

            }
        }

        // Freed before the skip widgets are updated; nothing reads the buffer after this point.
        handle.Free();

        m_skipDisplay.SetActive(m_bShowingSkipDisplay);
        m_skipButton.SetActive(m_bShowingSkipButton);
    }

    public void OnSkipActionRoundButtonPressed()
    {
        // The popup closes only when selecting the skip option succeeds.
        if (GameOptions.SelectOptionByHint(41116))
        {
            m_PopupManager.SetPopup(EPopups.NONE);
        }
    }

    public void ReturnCard(bool bPlaceInResolve)
    {
        // Destroys both temporary cards immediately; does nothing when neither exists.
        if (m_playedCard != null)
        {
            DestroyImmediate(m_playedCard);
            m_playedCard = null;
        }

        if (m_discardCard != null)
        {
            DestroyImmediate(m_discardCard);
            m_discardCard = null;
        }
    }
}
