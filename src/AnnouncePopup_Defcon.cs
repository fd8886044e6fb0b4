/*
 * Announces a change of readiness level by showing the marker for the new level, then closes in
 * one of two modes. In automatic mode, a timer started by StartTimer fades the panel out after
 * m_PauseTime seconds, or a double click triggers an early exit. In manual mode, a Continue button
 * fades it out. EndAnnounce asks the popup manager to clear the popup only while the announcement
 * is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AnnouncePopup_Defcon : Popup_Base
{
	public float m_PauseTime;

	public Animator m_animator;

	public GameObject m_animatorButton;

	public Text m_animatorButtonText;

	public GameObject m_announceBase;

	public GameObject[] m_defconActiveObjects;

	private bool m_bActive;

	private bool m_bUseAnimator;

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Automatic display means no Continue button; manual display relies on the button instead of
	/// the timer and the double click.
	/// </summary>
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
	/// Shows only the object at index newDefcon - 1 among the first five, so level 3 lights index 2
	/// and a value outside 1 to 5 shows none.
	/// </summary>
	public void SetDefconValues(int oldDefcon, int newDefcon)
	{
		for (int i = 0; i < 5; i++)
		{
			this.m_defconActiveObjects[i].SetActive(i + 1 == newDefcon);
		}
	}
}
