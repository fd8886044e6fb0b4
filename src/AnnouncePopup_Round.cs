/*
 * Drives the per-round announcement popup. Callers fill its labels through SetRoundNumber,
 * SetScoreCardCount and SetCardIcons, then show it with ActivatePopup and close it through the
 * animator. SetDisplayAutomatic picks the mode: in automatic mode StartTimer fades the popup out
 * after m_PauseTime and a double-click skips ahead, while in manual mode a Continue button fades
 * it out. SetScoreCardCount reads the rounds-remaining value that SetRoundNumber stores, so for a
 * given round it must be called after SetRoundNumber. EndAnnounce hands control back to the popup
 * manager only while the popup is still marked active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using System;
using System.Runtime.InteropServices;

public class AnnouncePopup_Round : Popup_Base
{
	public Text m_turnText;
	public Text m_roundText;
	public Text m_roundsRemainingText;
	public Text m_milOpsText;
	public Text m_milOpsNeededText;
	public GameObject m_spaceRaceIcon;

	public GameObject m_CardIcon_MissileEnvy;
	public GameObject m_CardIcon_KremlinFlu;
	public GameObject m_CardIcon_Trap;
	public GameObject m_CardIcon_CubanMissile;
	public GameObject m_CardIcon_ScarePurge;
	public GameObject m_CardIcon_Containment;
	public GameObject m_CardIcon_Brezhnev;
	public GameObject m_CardIcon_VietnamRevolts;
	public GameObject m_CardIcon_WeWillBuryYou;
	public GameObject m_CardIcon_NuclearSubs;
	public GameObject m_CardIcon_FlowerPower;
	public GameObject m_CardIcon_YuriSamantha;
	public GameObject m_CardIcon_NORAD;

	public GameObject m_ScoreCardCountGeneral;
	public GameObject m_ScoreCardCountWarning;
	public GameObject m_ScoreCardCountCritical;
	public Text m_ScoreCardCountTextGeneralText;
	public Text m_ScoreCardCountTextWarningText;

	public Animator m_animator;
	public GameObject m_animatorButton;
	public Text m_animatorButtonText;

	public float m_PauseTime;

	public GameObject m_announceBase;

	/// <summary>
	/// Byte capacity of the buffer handed to TwilightLib.GetCardsInPlay for the cards-in-play
	/// records.
	/// </summary>
	private const int k_maxDataSize = 1024;

	/// <summary>
	/// True from ActivatePopup until DismissPopup; the Continue button and EndAnnounce check it, so
	/// they do nothing once the popup has been dismissed.
	/// </summary>
	bool m_bActive;
	/// <summary>
	/// True in manual mode, where the Continue button is shown and the timer and double-click do
	/// nothing.
	/// </summary>
	bool m_bUseAnimator;

	/// <summary>
	/// Stored by SetRoundNumber and read by SetScoreCardCount to judge how many later rounds are
	/// left to play score cards.
	/// </summary>
	int m_roundsRemaining;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// Automatic display means no Continue button, so the flag is the inverse; the animator is
	/// enabled so the FadeIn, FadeOut and Exit triggers set later can play.
	/// </summary>
	public void SetDisplayAutomatic(bool bAutomatic)
	{
		m_bUseAnimator = !bAutomatic;
		m_animator.enabled = true;
	}

	public override void ActivatePopup()
	{
		m_announceBase.SetActive(true);
		gameObject.SetActive(true);
		m_bActive = true;
		m_animator.SetTrigger("FadeIn");
		if (m_bUseAnimator)
		{
			m_animatorButton.SetActive(true);
			m_animatorButtonText.text = "Continue";
		}


	}

	public override void DismissPopup()
	{
		m_bActive = false;
		m_announceBase.SetActive(false);
		gameObject.SetActive(false);
		m_animatorButton.SetActive(false);
	}

	public void OnDoubleClick(BaseEventData baseData)
	{
		PointerEventData pointerData = (PointerEventData)baseData;
		// Acts only in automatic mode and only on the second click of a double-click; the cast
		// assumes the event came from a pointer.
		if (m_bUseAnimator || pointerData.clickCount != 2) { return; }
		if(!m_bUseAnimator){
			m_animator.SetTrigger("Exit");
		}
	}

	/// <summary>
	/// Manual mode starts no timer, so the popup stays up until Continue is pressed.
	/// </summary>
	public override void StartTimer()
	{
		if (!m_bUseAnimator)
		{
			StartCoroutine(Timer());
		}
	}

	IEnumerator Timer()
	{
		yield return new WaitForSeconds(m_PauseTime);
		m_animator.SetTrigger("FadeOut");	
	}

	public override void OnActionButtonGeneric()
	{
		if (m_bUseAnimator && m_bActive)
		{
			m_animator.SetTrigger("FadeOut");
			m_animatorButton.SetActive(false);
		}
	}

	/// <summary>
	/// Does nothing after DismissPopup has cleared m_bActive, so the manager is not reset by a
	/// dismissed popup.
	/// </summary>
	public override void EndAnnounce()
	{
		if(m_bActive)
			m_PopupManager.SetPopup(EPopups.NONE);
	}

	public void SetRoundNumber(int turnNumber, int roundNumber, int totalRounds, int milOps, int milOpsNeeded, bool bIsSpaceRaceRound)
	{
		// The current round counts as remaining: with 7 total rounds, round 6 gives 2 and round 7
		// gives 1.
		m_roundsRemaining = totalRounds - roundNumber + 1;

		m_turnText.text = turnNumber.ToString();
		m_roundText.text = roundNumber.ToString();

		// Any value of 1 or less, including 0 or a negative value from a round past the total,
		// shows "Final Round!".
		m_roundsRemainingText.text = m_roundsRemaining > 1 ? m_roundsRemaining.ToString() + " Rounds Remaining" : "Final Round!";

		m_milOpsText.text = milOps.ToString();
		m_milOpsNeededText.text = milOpsNeeded.ToString();

		m_spaceRaceIcon.SetActive(bIsSpaceRaceRound);
	}

	public void SetScoreCardCount(int cardCount)
	{
		if (cardCount > 0)
		{
			// Compares the score cards in hand with the rounds left after this one. With 3 rounds
			// remaining, 1 card gives 1 (general banner), 2 cards give 0 (warning), and 3 cards
			// give -1 (critical).
			int cardDif = m_roundsRemaining - 1 - cardCount;
			if (cardDif < 0)
			{
				// A negative difference means more score cards than later rounds to play them in.
				m_ScoreCardCountGeneral.SetActive(false);
				m_ScoreCardCountWarning.SetActive(false);
				m_ScoreCardCountCritical.SetActive(true);
			}
			else if (cardDif == 0)
			{
				m_ScoreCardCountGeneral.SetActive(false);
				m_ScoreCardCountWarning.SetActive(true);
				m_ScoreCardCountCritical.SetActive(false);
				// The plural "s" is added only when there is more than one card.
				m_ScoreCardCountTextWarningText.text = cardCount.ToString() + " Score Card" + (cardCount > 1? "s":string.Empty) + " in Hand, Game LOSS at End of TURN imminent";
			}
			else
			{
				m_ScoreCardCountGeneral.SetActive(true);
				m_ScoreCardCountWarning.SetActive(false);
				m_ScoreCardCountCritical.SetActive(false);
				m_ScoreCardCountTextGeneralText.text = cardCount.ToString() + " Score Card" + (cardCount > 1 ? "s" : string.Empty) + " currently in Hand";
			}
		}
		else
		{
			// A zero or negative count hides all three banners.
			m_ScoreCardCountGeneral.SetActive(false);
			m_ScoreCardCountWarning.SetActive(false);
			m_ScoreCardCountCritical.SetActive(false);
		}
	}

	public void SetCardIcons(int playerID, bool bAffectedByMissileCrisis, bool bAffectedByKremlinFlu)
	{

		// The buffer is pinned so its address stays fixed while the native call fills it and while
		// records are read from it. The handle is freed after the loop.
		byte[] data = new byte[k_maxDataSize];
		GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
		IntPtr iCardArrayPtr = handle.AddrOfPinnedObject();
		// The returned count, not the buffer size, sets how many records the loop reads.
		int num_cards = TwilightLib.GetCardsInPlay(iCardArrayPtr, k_maxDataSize);
		// Byte stride between records, taken from the marshalled size of CardInPlayStatus.
		int cardSize = Marshal.SizeOf(typeof(GameEvent.CardInPlayStatus)); 
		
		bool bAffectedByTrap = false;
		bool bAffectedByCubanMissile = false;
		
		bool bAffectedByScarePurge = false;
		
		bool bAffectedByContainment = false;
		bool bAffectedByBrezhnev = false;
		
		bool bAffectedByVietnam = false;
		bool bAffectedByWeBuryYou = false;
		
		bool bAffectedByNuclearSubs = false;
		bool bAffectedByFlowerPower = false;
		
		bool bAffectedByYuriSamantha = false;

		bool bAffectedByNORAD = false;

		for (int index = 0; index < num_cards; index++)
		{
			// Reads one record at the current pointer; the pointer moves forward by cardSize at
			// the end of each pass.
			GameEvent.CardInPlayStatus cardInPlay = (GameEvent.CardInPlayStatus)Marshal.PtrToStructure(iCardArrayPtr, typeof(GameEvent.CardInPlayStatus));
			// Subtracting the offset turns the instance id into the local card id that the cases
			// compare against.
			int cardId = cardInPlay.sourcecard_instance_id - (int)CardDefinitions.ECardOffset.CARD_DEFINE_ECARD_OFFSET;
			switch (cardId)
			{
			case (int)CardDefinitions.ECardIDs.LOCAL_ECARD_Quagmire:
			case (int)CardDefinitions.ECardIDs.LOCAL_ECARD_Bear_Trap:
				// These cards count when the other side owns them. Some cases below count only
				// when this player owns the card, and NORAD counts for either owner.
				if (cardInPlay.owner_index != playerID)
				{
					bAffectedByTrap = true;
				}
				break;
			case (int)CardDefinitions.ECardIDs.LOCAL_ECARD_Cuban_Missile_Crisis:
				if (cardInPlay.owner_index != playerID)
				{
					bAffectedByCubanMissile = true;
				}
				break;
			case (int)CardDefinitions.ECardIDs.LOCAL_ECARD_Red_Scare_Purge:
				if (cardInPlay.owner_index != playerID)
				{
					bAffectedByScarePurge = true;
				}
				break;
			case (int)CardDefinitions.ECardIDs.LOCAL_ECARD_Containment:
				if (cardInPlay.owner_index == playerID)
				{
					bAffectedByContainment = true;
				}
				break;
			case (int)CardDefinitions.ECardIDs.LOCAL_ECARD_Brezhnev:
				if (cardInPlay.owner_index == playerID)
				{
					bAffectedByBrezhnev = true;
				}
				break;
			case (int)CardDefinitions.ECardIDs.LOCAL_ECARD_Vietnam_Revolts:
				if (cardInPlay.owner_index == playerID)
				{
					bAffectedByVietnam = true;
				}
				break;
			case (int)CardDefinitions.ECardIDs.LOCAL_ECARD_We_Will_Bury_You:
				if (cardInPlay.owner_index != playerID)
				{
					bAffectedByWeBuryYou = true;
				}
				break;
			case (int)CardDefinitions.ECardIDs.LOCAL_ECARD_Nuclear_Subs:
				if (cardInPlay.owner_index == playerID)
				{
					bAffectedByNuclearSubs = true;
				}
				break;
			case (int)CardDefinitions.ECardIDs.LOCAL_ECARD_Flower_Power:
				if (cardInPlay.owner_index != playerID)
				{
					bAffectedByFlowerPower = true;
				}
				break;
			case (int)CardDefinitions.ECardIDs.LOCAL_ECARD_Yuri_and_Samantha:
				if (cardInPlay.owner_index != playerID)
				{
					bAffectedByYuriSamantha = true;
				}
				break;
			case (int)CardDefinitions.ECardIDs.LOCAL_ECARD_Norad:
				bAffectedByNORAD = true;
				break;
			}
			iCardArrayPtr = new IntPtr(iCardArrayPtr.ToInt64() + cardSize);
		}
		handle.Free();

		// Missile Envy and Kremlin Flu come from the caller's flags rather than from the cards in
		// play. The null checks let these first four icons be left unassigned.
		if (m_CardIcon_MissileEnvy != null) 
			m_CardIcon_MissileEnvy.SetActive (bAffectedByMissileCrisis);

		if(m_CardIcon_KremlinFlu != null)
			m_CardIcon_KremlinFlu.SetActive (bAffectedByKremlinFlu);
		
		if(m_CardIcon_Trap != null)	
			m_CardIcon_Trap.SetActive(bAffectedByTrap);
		
		if (m_CardIcon_CubanMissile != null) 
			m_CardIcon_CubanMissile.SetActive (bAffectedByCubanMissile);

		m_CardIcon_ScarePurge.SetActive(bAffectedByScarePurge);
		
		m_CardIcon_Containment.SetActive(bAffectedByContainment);
		m_CardIcon_Brezhnev.SetActive(bAffectedByBrezhnev);

		m_CardIcon_VietnamRevolts.SetActive(bAffectedByVietnam);
		m_CardIcon_WeWillBuryYou.SetActive(bAffectedByWeBuryYou);

		m_CardIcon_NuclearSubs.SetActive(bAffectedByNuclearSubs);
		m_CardIcon_FlowerPower.SetActive(bAffectedByFlowerPower);
		
		m_CardIcon_YuriSamantha.SetActive(bAffectedByYuriSamantha);

		m_CardIcon_NORAD.SetActive(bAffectedByNORAD);
	}
	
}
