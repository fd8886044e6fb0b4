/*
 * Announces a deck reshuffle and carries no data of its own. ActivatePopup fades the panel in, and
 * it fades out either after m_PauseTime seconds once StartTimer runs in automatic mode, or through
 * the Continue button in manual mode. A double click in automatic mode triggers an early exit, and
 * EndAnnounce asks the popup manager to clear the popup only while the announcement is still
 * active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AnnouncePopup_Reshuffle : Popup_Base
{
	public Animator m_animator;

	public GameObject m_animatorButton;

	public Text m_animatorButtonText;

	public GameObject m_announceBase;

	public float m_PauseTime;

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

	/// <summary>
	/// Clearing m_bActive here makes later EndAnnounce or button calls do nothing until the popup
	/// is activated again.
	/// </summary>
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
}
