/*
 * Drives the start-of-turn announcement popup with the same show, timer, Continue-button and
 * double-click flow as the round popup. SetDisplayAutomatic picks the mode, SetTurnNumber fills
 * the labels, turn art and music, ActivatePopup fades the popup in, and either the timer or the
 * button fades it out. EndAnnounce returns the manager to no popup only while m_bActive is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class AnnouncePopup_Turn : Popup_Base
{

	public Text m_turnText;
	public Text m_WarText;
	public Text m_USACardsDrawn;
	public Text m_USAActionRounds;
	public GameObject m_USASpaceRaceExtraAction;
	public Text m_USSRCardsDrawn;
	public Text m_USSRActionRounds;
	public GameObject m_USSRSpaceRaceExtraAction;
	public Text m_CardsAddedText;
	public GameObject m_CardsAddedBase;
	
	public Image m_turnImage;
	public Sprite[] m_turnSprites;

	public MusicHandler_Twilight m_turnAudio;

	public Animator m_animator;
	public GameObject m_animatorButton;
	public Text m_animatorButtonText;

	public GameObject m_announceBase;

	public float m_PauseTime;

	bool m_bActive;
	bool m_bUseAnimator;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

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
		if (m_bUseAnimator || pointerData.clickCount != 2) { return; }
		if (!m_bUseAnimator)
		{
			m_animator.SetTrigger("Exit");
		}
	}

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

	public override void EndAnnounce()
	{
		if (m_bActive)
			m_PopupManager.SetPopup(EPopups.NONE);
	}

	public void SetTurnNumber(int turnNumber, int handSizeUSSR, int handSizeUSA, int playerHasExtraRound)
	{
		m_turnText.text = turnNumber.ToString();

		// Turns 1-3 are EARLY, 4-7 MID, and 8 onward LATE.
		m_WarText.text = (turnNumber <= 3 ? "EARLY" : (turnNumber <= 7 ? "MID" : "LATE"));

		// The banner appears only on turns 4, 8 and 10 and is hidden on every other turn.
		if(turnNumber == 4)
		{
			m_CardsAddedBase.SetActive(true);
			m_CardsAddedText.text = "MID WAR Cards added";
		}
		else if(turnNumber == 8)
		{
			m_CardsAddedBase.SetActive(true);
			m_CardsAddedText.text = "LATE WAR Cards added";
		}
		else if (turnNumber == 10)
		{
			m_CardsAddedBase.SetActive(true);
			m_CardsAddedText.text = "Final Scoring at End of Turn!";
		}
		else
		{
			m_CardsAddedBase.SetActive(false);
		}

		if (m_turnImage != null && m_turnSprites != null)
		{
			// Turn 1 uses element 0, so turnNumber must run from 1 to the length of the sprite
			// array.
			m_turnImage.sprite = m_turnSprites[turnNumber - 1];
		}

		if (m_turnAudio != null)
		{
			m_turnAudio.PlayTurnTrackAudio(turnNumber);
		}

		// Both players show the same figure: 8 cards on turns 1-3 and 9 on later turns.
		int tabletopCardsOnDraw = turnNumber <= 3 ? 8 : 9;
		m_USACardsDrawn.text = tabletopCardsOnDraw.ToString() + " Cards in Hand";
		m_USSRCardsDrawn.text = tabletopCardsOnDraw.ToString() + " Cards in Hand";

		int tabletopActionRounds = turnNumber <= 3 ? 6 : 7;
		// A playerHasExtraRound value of 2 adds a round for the USA, 1 adds one for the USSR, and
		// any other value adds none. For example, on turn 5 with value 1 the USSR shows 8 Action
		// Rounds and the USA shows 7.
		m_USAActionRounds.text = (playerHasExtraRound == (int)Side.USA? tabletopActionRounds +1:tabletopActionRounds).ToString() + " Action Rounds";
		m_USSRActionRounds.text = (playerHasExtraRound == (int)Side.USSR? tabletopActionRounds +1:tabletopActionRounds).ToString() + " Action Rounds";

		m_USASpaceRaceExtraAction.SetActive(playerHasExtraRound == (int)Side.USA);
		m_USSRSpaceRaceExtraAction.SetActive(playerHasExtraRound == (int)Side.USSR);
	}

}
