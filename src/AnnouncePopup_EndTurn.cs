/*
 * Shows the end-of-turn military operations check for both superpowers: the readiness level, each
 * side's operations and points lost, the space-race markers and a combined victory-point marker.
 * SetEndTurnData fills the panel and stores the net point change. When the panel closes, by timer
 * in automatic mode or by the Continue button, that change is handed to the game's victory-point
 * animation before the fade-out. Closing otherwise works like the other announcement popups, with
 * a double click giving an early exit in automatic mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AnnouncePopup_EndTurn : Popup_Base
{
	public Image m_USA_DEFCON_Icon;

	public Image m_USSR_DEFCON_Icon;

	public Sprite[] m_DEFCON_Sprites;

	public Text m_USA_MilOps;

	public Text m_USA_DEFCON;

	public Text m_USA_PointsLost;

	public GameObject m_USASpaceRace;

	public Text m_USSR_MilOps;

	public Text m_USSR_DEFCON;

	public Text m_USSR_PointsLost;

	public GameObject m_USSRSpaceRace;

	public MarkerVictoryPoints m_CombinedVictoryPoints;

	public GameObject m_announceBase;

	public float m_PauseTime;

	public Animator m_animator;

	public GameObject m_animatorButton;

	public Text m_animatorButtonText;

	private bool m_bActive;

	private bool m_bUseAnimator;

	/// <summary>
	/// Net point change from the last SetEndTurnData, reset to zero once animated so it plays only
	/// once.
	/// </summary>
	private int m_VictoryPoints;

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
		TwilightStruggle twilightStruggle = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
		twilightStruggle.m_musicHandler.PlaySoundEffect(SoundEffects.EndTurn);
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

	/// <summary>
	/// Zeroing the stored value after starting the animation keeps the timer path and the button
	/// path from both playing it; a net change of zero skips the animation and leaves the marker
	/// shown.
	/// </summary>
	private void StartAnimationVictoryPoints()
	{
		if (this.m_VictoryPoints != 0)
		{
			if (this.m_CombinedVictoryPoints != null)
			{
				TwilightStruggle twilightStruggle = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
				if (twilightStruggle != null)
				{
					twilightStruggle.StartAnimationVictoryPoints(this.m_VictoryPoints, this.m_CombinedVictoryPoints.gameObject);
				}
				this.m_CombinedVictoryPoints.gameObject.SetActive(false);
			}
			this.m_VictoryPoints = 0;
		}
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
		this.StartAnimationVictoryPoints();
		this.m_animator.SetTrigger("FadeOut");
	}

	/// <summary>
	/// Starts the point animation even in automatic mode, then fades out only in manual mode while
	/// active.
	/// </summary>
	public override void OnActionButtonGeneric()
	{
		this.StartAnimationVictoryPoints();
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
	/// A side loses the gap between the readiness level and its operations, or nothing if it met
	/// the level: at level 4, USSR at 1 loses 3 and USA at 5 loses 0. The net value is USSR loss
	/// minus USA loss, here 3. A space-race value of 2 shows the USA marker, 1 the USSR marker, and
	/// anything else neither.
	/// </summary>
	public void SetEndTurnData(int defcon, int USSROps, int USAOps, int spaceRace)
	{
		int pointsLostUSSR = (USSROps >= defcon) ? 0 : (defcon - USSROps);
		int pointsLostUSA = (USAOps >= defcon) ? 0 : (defcon - USAOps);
		this.m_USA_MilOps.text = USAOps.ToString();
		this.m_USA_DEFCON.text = defcon.ToString();
		this.m_USA_PointsLost.text = pointsLostUSA.ToString();
		this.m_USASpaceRace.SetActive(spaceRace == (int)Side.USA);
		this.m_USSR_MilOps.text = USSROps.ToString();
		this.m_USSR_DEFCON.text = defcon.ToString();
		this.m_USSR_PointsLost.text = pointsLostUSSR.ToString();
		this.m_USSRSpaceRace.SetActive(spaceRace == (int)Side.USSR);
		// Icons are indexed by level - 1, so defcon must be at least 1 and within the sprite
		// array.
		this.m_USA_DEFCON_Icon.sprite = this.m_DEFCON_Sprites[defcon - 1];
		this.m_USSR_DEFCON_Icon.sprite = this.m_DEFCON_Sprites[defcon - 1];
		this.m_VictoryPoints = pointsLostUSSR - pointsLostUSA;
		if (this.m_CombinedVictoryPoints != null)
		{
			this.m_CombinedVictoryPoints.gameObject.SetActive(true);
			this.m_CombinedVictoryPoints.SetVictoryPoints(this.m_VictoryPoints);
		}
	}
}
