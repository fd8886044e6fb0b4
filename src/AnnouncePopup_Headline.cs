/*
 * Announces the headline phase, optionally with a space-race section showing two given texts for
 * the player and the opponent. It closes like the other announcement popups: after m_PauseTime
 * seconds or a double click in automatic mode, or through the Continue button in manual mode.
 * EndAnnounce clears the popup only while it is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AnnouncePopup_Headline : Popup_Base
{
	public GameObject m_SpaceRaceBase;

	public Text m_SpaceRacePlayer;

	public Text m_SpaceRaceOpp;

	public GameObject m_announceBase;

	public float m_PauseTime;

	public Animator m_animator;

	public GameObject m_animatorButton;

	public Text m_animatorButtonText;

	private bool m_bActive;

	private bool m_bUseAnimator;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetDisplayAutomatic(bool bAutomatic)
	{
		this.m_bUseAnimator = !bAutomatic;
		this.m_animator.enabled = true;
	}

	public override void ActivatePopup()
	{
		this.m_announceBase.SetActive(true);
		base.gameObject.SetActive(true);
		this.m_bActive = true;
		this.m_animator.SetTrigger("FadeIn");
		if (this.m_bUseAnimator)
		{
			this.m_animatorButton.SetActive(true);
			this.m_animatorButtonText.text = "Continue";
		}
	}

	public override void DismissPopup()
	{
		this.m_bActive = false;
		this.m_announceBase.SetActive(false);
		base.gameObject.SetActive(false);
		this.m_animatorButton.SetActive(false);
	}

	public void OnDoubleClick(BaseEventData baseData)
	{
		PointerEventData pointerEventData = (PointerEventData)baseData;
		if (!this.m_bUseAnimator)
		{
			if (pointerEventData.clickCount == 2)
			{
				if (!this.m_bUseAnimator)
				{
					this.m_animator.SetTrigger("Exit");
				}
			}
		}
	}

	/// <summary>
	/// Only automatic mode runs the timer; manual mode waits for the Continue button.
	/// </summary>
	public override void StartTimer()
	{
		if (!this.m_bUseAnimator)
		{
			base.StartCoroutine(this.Timer());
		}
	}

	private IEnumerator Timer()
	{
		yield return new WaitForSeconds(this.m_PauseTime);
		this.m_animator.SetTrigger("FadeOut");
	}

	public override void OnActionButtonGeneric()
	{
		if (this.m_bUseAnimator)
		{
			if (this.m_bActive)
			{
				this.m_animator.SetTrigger("FadeOut");
				this.m_animatorButton.SetActive(false);
			}
		}
	}

	public override void EndAnnounce()
	{
		if (this.m_bActive)
		{
			this.m_PopupManager.SetPopup(EPopups.NONE);
		}
	}

	/// <summary>
	/// Without a space race the popup is forced into automatic mode. If this runs before
	/// ActivatePopup and StartTimer, no Continue button appears and the timer closes the panel. A
	/// later SetDisplayAutomatic call sets the mode again.
	/// </summary>
	public void SetHeadlineData(bool spaceRace, string spaceRacePlayer, string spaceRaceOpp)
	{
		if (spaceRace)
		{
			this.m_SpaceRaceBase.SetActive(true);
			this.m_SpaceRacePlayer.text = spaceRacePlayer;
			this.m_SpaceRaceOpp.text = spaceRaceOpp;
		}
		else
		{
			this.m_bUseAnimator = false;
			this.m_SpaceRaceBase.SetActive(false);
		}
	}
}
