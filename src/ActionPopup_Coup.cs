/*
 * Builds and drives the coup popup. UpdateDisplay pins a byte buffer and has the native library
 * fill it with the coup state for one player and country, then copies it into a
 * PlayerCoupCountryState. From that state it shows the played card, any cards adjusting the
 * operations, the country before the coup, and one of three right-hand views: a reroll comparison,
 * a single result, or a preview of all six die faces. It ends by calling ShowPopupButtons. The
 * button handlers pick game options by hint or by the country cached in m_SelectedCoupCountry,
 * then close the popup through m_PopupManager. Temporary card and country objects live in the
 * m_playedCard, m_affectingCards, m_countryBefore and m_countryAfter fields until ReturnCard or
 * Reset destroys them; DismissPopup calls Reset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;

public class ActionPopup_Coup : Popup_Base
{
	/// <summary>
	/// Size in bytes of the buffer handed to the native library in UpdateDisplay; the
	/// PlayerCoupCountryState read back from it has to fit inside this many bytes.
	/// </summary>
	public const int k_maxDataSize = 256;

	/// <summary>
	/// The preview branch of UpdateDisplay indexes this by die face minus one, so it needs at least
	/// six entries.
	/// </summary>
	public GenericInfluence[] m_rolls;
	public AnimationLocator m_cardLocator;
	/// <summary>
	/// Slot i shows the adjusting card stored at m_affectingCards[i]; slots that UpdateDisplay
	/// doesn't fill are switched off.
	/// </summary>
	public AnimationLocator[] m_affectingCardLocators;
	public GameObject m_USSR_Display;
	public GameObject m_USA_Display;
	public Text m_titleText;
	public Text m_leftText;
	public Text m_centerText;
	public Text m_rightText;
	public GameObject m_defcon;
	public Text m_defconText;
	public GameObject m_centerCountryLocator;
	public GameObject m_rightCountryLocator;
	public GameObject m_rightSidePreview;

	public Color m_colorBlue;
	public Color m_colorRed;

	/// <summary>
	/// Indexed by die face minus one, so faces 1 to 6 use entries 0 to 5.
	/// </summary>
	public Sprite[] m_dieSprites;

	[SerializeField]
	private GameObject m_DisplayResult;
	[SerializeField]
	public GameObject m_DisplayResultCountryLocator;
	[SerializeField]
	private GameObject m_DisplayResultDie;
	[SerializeField]
	private GameObject m_DisplayResultMessage;
	[SerializeField]
	private Text m_DisplayResultMessageText;

	[SerializeField]
	private GameObject m_DisplayReroll;
	[SerializeField]
	public GameObject m_DisplayRerollCountryLocator;
	[SerializeField]
	private GameObject m_DisplayRerollOriginalDie;
	[SerializeField]
	private GameObject m_DisplayRerollOriginalMessage;
	[SerializeField]
	private Text m_DisplayRerollOriginalMessageText;

	[SerializeField]
	private GameObject m_DisplayRerollFinalDie;
	[SerializeField]
	private GameObject m_DisplayRerollFinalMessage;
	[SerializeField]
	private Text m_DisplayRerollFinalMessageText;

	[SerializeField]
	private GameObject m_ActionButton_Cancel;
	[SerializeField]
	private GameObject m_ActionButton_Check;
	[SerializeField]
	private GameObject m_ActionButton_Roll;
	[SerializeField]
	private GameObject m_ActionButton_DefconWarning;
	[SerializeField]
	private GameObject m_ActionButton_Commit;
	[SerializeField]
	private GameObject m_ActionButton_RerollCoup;
	[SerializeField]
	private GameObject m_ActionButton_AcceptCoup;

	private GameObject m_playedCard = null;
	/// <summary>
	/// Created on first use with the same length as m_affectingCardLocators and kept across calls;
	/// ReturnCard empties its entries but keeps the array.
	/// </summary>
	private GameObject[] m_affectingCards = null;
	private GameObject m_countryBefore = null;
	private GameObject m_countryAfter = null;
	/// <summary>
	/// Country def index cached by UpdateDisplay and read by OnActionButtonRoll; Reset puts it back
	/// to 0, which the roll handler treats as no country.
	/// </summary>
	private ushort m_SelectedCoupCountry = 0;

	public override void ActivatePopup()
	{
		gameObject.SetActive(true);
	}
	/// <summary>
	/// Buttons are hidden and temporary objects destroyed before the popup is deactivated, so the
	/// next UpdateDisplay starts without leftover cards or countries.
	/// </summary>
	public override void DismissPopup()
	{
		HidePopupButtons();
		Reset ();
		gameObject.SetActive(false);
	}

	public override void HandleTutorialFlags(uint tutorialFlags)
	{
		// Checks run in this order and later ones override earlier ones: FORCE_COMMIT turns Roll back
		// on after the DEFCON flag hid it, and RequestCheck turns Check back on after
		// CancelLastMove hid it.
		if ((tutorialFlags & (uint)ETutorialFlags.BLOCK_ALTERNATIVE) > 0)
		{
			if (m_ActionButton_Cancel != null)
			{
				m_ActionButton_Cancel.SetActive(false);
			}
		}

		// The DEFCON pending-interaction bit hides both Roll and the DEFCON warning variant, so
		// neither roll button is offered.
		if ((tutorialFlags & EDefine.kPopupPendingInteraction_DefconWarning) > 0)
		{
			if (m_ActionButton_Roll != null)
			{
				m_ActionButton_Roll.SetActive(false);
			}
			if (m_ActionButton_DefconWarning != null)
			{
				m_ActionButton_DefconWarning.SetActive(false);
			}
		}

		if ((tutorialFlags & EDefine.kPopupPendingInteraction_CancelLastMove) > 0)
		{
			if (m_ActionButton_Check != null)
			{
				m_ActionButton_Check.SetActive(false);
			}
		}

		if ((tutorialFlags & (uint)ETutorialFlags.FORCE_COMMIT) > 0)
		{
			if (m_ActionButton_Roll != null)
			{
				m_ActionButton_Roll.SetActive(true);
			}
			if (m_ActionButton_DefconWarning != null)
			{
				m_ActionButton_DefconWarning.SetActive(false);
			}
		}

		if ((tutorialFlags & EDefine.kPopupPendingInteraction_RequestCheck) > 0)
		{
			if (m_ActionButton_Check != null)
			{
				m_ActionButton_Check.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Each serialized reference is null-checked, so a prefab can leave any of these buttons
	/// unassigned.
	/// </summary>
	public void HidePopupButtons()
	{
		// Disable all buttons first.
		if (m_ActionButton_Cancel != null)
		{
			m_ActionButton_Cancel.SetActive(false);
		}
		if (m_ActionButton_Check != null)
		{
			m_ActionButton_Check.SetActive(false);
		}
		if (m_ActionButton_Roll != null)
		{
			m_ActionButton_Roll.SetActive(false);
		}
		if( m_ActionButton_DefconWarning != null)
		{
			m_ActionButton_DefconWarning.SetActive(false);
		}
		if( m_ActionButton_RerollCoup != null )
		{
			m_ActionButton_RerollCoup.SetActive(false);
		}
		if( m_ActionButton_Commit != null )
		{
			m_ActionButton_Commit.SetActive(false);
		}
		if( m_ActionButton_AcceptCoup != null )
		{
			m_ActionButton_AcceptCoup.SetActive(false);
		}
	}

	/// <summary>
	/// Picks one of three button sets. With bIsResult false it shows Cancel and Roll, plus the
	/// DEFCON warning button when bDefconWarning is true. With bIsResult true and the reroll hint
	/// selectable it shows Roll and Reroll, and Commit and Accept only if the commit hint is also
	/// selectable. With bIsResult true and no reroll hint it shows Check alone.
	/// </summary>
	public void ShowPopupButtons(bool bIsResult, bool bDefconWarning)
	{
		if ( bIsResult )
		{
			if (GameOptions.IsSelectableHint( EDefine.HINT_TS_COUP_REROLL ))
			{
				if (m_ActionButton_Roll != null)
				{
					m_ActionButton_Roll.SetActive(true);
				}
				if (m_ActionButton_RerollCoup != null)
				{
					m_ActionButton_RerollCoup.SetActive(true);
				}
				if (m_ActionButton_Commit != null)
				{
					// Commit and Accept follow the same hint, so they appear or hide together.
					m_ActionButton_Commit.SetActive(GameOptions.IsSelectableHint( EDefine.HINT_TS_COUP_COMMIT ));
				}
				if (m_ActionButton_AcceptCoup != null)
				{
					m_ActionButton_AcceptCoup.SetActive(GameOptions.IsSelectableHint( EDefine.HINT_TS_COUP_COMMIT ));
				}
				if (m_ActionButton_Check != null)
				{
					m_ActionButton_Check.SetActive(false);
				}
				if (m_ActionButton_Cancel != null)
				{
					m_ActionButton_Cancel.SetActive(false);
				}
				if( m_ActionButton_DefconWarning != null)
				{
					m_ActionButton_DefconWarning.SetActive(false);
				}
			}
			else
			{
				// Show check button only.
				if (m_ActionButton_Check != null)
				{
					m_ActionButton_Check.SetActive(true);
				}
				if (m_ActionButton_Cancel != null)
				{
					m_ActionButton_Cancel.SetActive(false);
				}
				if (m_ActionButton_Roll != null)
				{
					m_ActionButton_Roll.SetActive(false);
				}
				if (m_ActionButton_DefconWarning != null)
				{
					m_ActionButton_DefconWarning.SetActive(false);
				}
				if( m_ActionButton_RerollCoup != null )
				{
					m_ActionButton_RerollCoup.SetActive(false);
				}
				if( m_ActionButton_Commit != null )
				{
					m_ActionButton_Commit.SetActive(false);
				}
				if( m_ActionButton_AcceptCoup != null )
				{
					m_ActionButton_AcceptCoup.SetActive(false);
				}
			}
		}
		else
		{
			// Show cancel and roll only.
			if (m_ActionButton_Cancel != null)
			{
				m_ActionButton_Cancel.SetActive(true);
			}
			if (m_ActionButton_Roll != null)
			{
				m_ActionButton_Roll.SetActive(true);
			}
			if( m_ActionButton_DefconWarning != null )
			{
				m_ActionButton_DefconWarning.SetActive(bDefconWarning);
			}
			if (m_ActionButton_Check != null)
			{
				m_ActionButton_Check.SetActive(false);
			}
			if( m_ActionButton_RerollCoup != null )
			{
				m_ActionButton_RerollCoup.SetActive(false);
			}
			if( m_ActionButton_Commit != null )
			{
				m_ActionButton_Commit.SetActive(false);
			}
			if( m_ActionButton_AcceptCoup != null )
			{
				m_ActionButton_AcceptCoup.SetActive(false);
			}
		}
	}

	public override void OnActionButtonCancel()
	{
		// Cancel is forwarded to the game only when that option is selectable; the popup closes
		// either way.
		if (GameOptions.IsSelectableHint(EDefine.HINT_CMN_CANCEL_COUP))
		{
			GameOptions.SelectOptionByHint(EDefine.HINT_CMN_CANCEL_COUP);
		}
		m_PopupManager.SetPopup(EPopups.NONE);
	}

	public override void OnActionButtonCheck()
	{
		// We don't need to select it because the game will select it after the popup is animated to be dismissed.
		m_PopupManager.SetPopup(EPopups.NONE);
	}

	public override void OnActionButtonRoll()
	{
		// After a result the reroll hint comes first; before any roll, the country cached by
		// UpdateDisplay is selected by instance ID. If neither applies, the popup just closes.
		if (GameOptions.IsSelectableHint(EDefine.HINT_TS_COUP_REROLL))
		{
			GameOptions.SelectOptionByHint(EDefine.HINT_TS_COUP_REROLL);
		}
		else if (m_SelectedCoupCountry != 0 && GameOptions.IsSelectableInstanceID(m_SelectedCoupCountry))
		{
			GameOptions.SelectOptionByInstanceID(m_SelectedCoupCountry);
		}
		m_PopupManager.SetPopup(EPopups.NONE);
	}

	public override void OnActionButtonCommit()
	{
		// The move buffer is committed and the waiting message set only when the commit option was
		// selectable and selected; otherwise the handler only closes the popup.
		if(GameOptions.IsSelectableHint(EDefine.HINT_TS_COUP_COMMIT))
		{
			GameOptions.SelectOptionByHint(EDefine.HINT_TS_COUP_COMMIT);
			TwilightLib.CommitTemporaryMoveBuffer();
			GameOptions.SetWaitingMessage();

			// Update achievements queued.
			TwilightStruggle twilightStruggle = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
			if( twilightStruggle != null && twilightStruggle.m_achievementManager != null )
			{
				twilightStruggle.m_achievementManager.CommitQueue();
			}
		}
		m_PopupManager.SetPopup(EPopups.NONE);
	}

	/// <summary>
	/// Destroys both temporary countries and, through ReturnCard, all temporary cards, then clears
	/// the cached country so a later Roll selects nothing by ID.
	/// </summary>
	public void Reset()
	{
		if (m_countryBefore != null)
		{
			DestroyImmediate(m_countryBefore);
			m_countryBefore = null;
		}
		if (m_countryAfter != null)
		{
			DestroyImmediate(m_countryAfter);
			m_countryAfter = null;
		}
		ReturnCard();
		m_SelectedCoupCountry = 0;
	}

	/// <summary>
	/// The die object is shown for any value, but the sprite and colour change only for faces 1 to
	/// 6, so other values leave the previous picture. An empty message hides the message panel;
	/// message is read for its Length, so it is expected to be non-null.
	/// </summary>
	public void UpdateResultDie(int dieResult, bool bIsUSA, string message)
	{
		if (m_DisplayResultDie != null)
		{
			m_DisplayResultDie.SetActive(true);
			if (dieResult > 0 && dieResult < 7)
			{
				Image image = m_DisplayResultDie.GetComponent<Image>();
				image.color = (bIsUSA ? m_colorBlue : m_colorRed);
				image.sprite = m_dieSprites[dieResult - 1];
			}
		}

		if (m_DisplayResultMessage != null)
		{
			m_DisplayResultMessage.SetActive(message.Length > 0);
		}
		if (m_DisplayResultMessageText != null)
		{
			m_DisplayResultMessageText.text = message;
		}
	}

	/// <summary>
	/// Works like UpdateResultDie for two dice. UpdateDisplay passes coup_die_reroll as the
	/// original die and coup_die_result as the final die, each with its own SUCCESS or FAILURE
	/// text.
	/// </summary>
	public void UpdateRerollDie(int dieResultOriginal, int dieResultFinal, bool bIsUSA, string messageOriginal, string messageFinal)
	{
		if (m_DisplayRerollOriginalDie != null)
		{
			m_DisplayRerollOriginalDie.SetActive(true);
			if (dieResultOriginal > 0 && dieResultOriginal < 7)
			{
				Image image = m_DisplayRerollOriginalDie.GetComponent<Image>();
				image.color = (bIsUSA ? m_colorBlue : m_colorRed);
				image.sprite = m_dieSprites[dieResultOriginal - 1];
			}
		}
		
		if (m_DisplayRerollOriginalMessage != null)
		{
			m_DisplayRerollOriginalMessage.SetActive(messageOriginal.Length > 0);
		}
		if (m_DisplayRerollOriginalMessageText != null)
		{
			m_DisplayRerollOriginalMessageText.text = messageOriginal;
		}

		if (m_DisplayRerollFinalDie != null)
		{
			m_DisplayRerollFinalDie.SetActive(true);
			if (dieResultFinal > 0 && dieResultFinal < 7)
			{
				Image image = m_DisplayRerollFinalDie.GetComponent<Image>();
				image.color = (bIsUSA ? m_colorBlue : m_colorRed);
				image.sprite = m_dieSprites[dieResultFinal - 1];
			}
		}

		if (m_DisplayRerollFinalMessage != null)
		{
			m_DisplayRerollFinalMessage.SetActive(messageFinal.Length > 0);
		}
		if (m_DisplayRerollFinalMessageText != null)
		{
			m_DisplayRerollFinalMessageText.text = messageFinal;
		}
	}

	/// <summary>
	/// Every display change here depends on currentPlayerID not being -1; in that case the buffer
	/// is only allocated and freed, and the buttons are still updated from rollResult.
	/// </summary>
	public void UpdateDisplay(int currentPlayerID, int countryDefIndex, int rollResult)
	{
		// Cache country def index and current result
		m_SelectedCoupCountry = (ushort)countryDefIndex;

		bool bDefconWarning = false;

		TwilightStruggle twilightStruggle = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();

		// The buffer is pinned so the native call can write to a fixed address; the handle is
		// freed after the struct has been copied out, near the end of the method.
		byte[] rawdata = new byte[k_maxDataSize];
		GCHandle dataHandle = GCHandle.Alloc(rawdata, GCHandleType.Pinned);
		IntPtr data = dataHandle.AddrOfPinnedObject();
		if (currentPlayerID != -1)
		{
			TwilightLib.GetGamePlayerCoupCountryState(currentPlayerID, countryDefIndex, data, k_maxDataSize);
			GameData.PlayerCoupCountryState result = (GameData.PlayerCoupCountryState)Marshal.PtrToStructure(data, typeof(GameData.PlayerCoupCountryState));

			// Colours and influence math follow the coup player's superpower, not the local
			// player's.
			bool usa = (twilightStruggle.m_GameWorld.GetSuperpowerFromPlayerID(result.coup_player_index) == EPlayer.US);

			if (rollResult == 0 || twilightStruggle.m_GameWorld.GetSuperpowerFromPlayerID( result.coup_player_index ) != GameWorld.m_LocalPlayerSuperpower )
			{
				// We only want the initial animation when it's first opened or on the US player's
				// side when opened by the USSR player after rolling.
				twilightStruggle.m_musicHandler.PlaySoundEffect(SoundEffects.Coup);
			}

			// Set colorization.
			Colorize(usa);

			if (m_USSR_Display != null)
			{
				m_USSR_Display.SetActive(!usa);
			}
			if (m_USA_Display != null)
			{
				m_USA_Display.SetActive(usa);
			}

			// Puts a space after every character of the upper-cased name. j keeps the original
			// length, and each earlier insert shifts the next position by two. For "IRAN": inserts
			// at 1, 3, 5 and 7 give "I R A N ".
			string title = Country.GetCountryDisplayName(countryDefIndex).ToUpper();
			string space = " ";
			for (int i = 0, j = title.Length; i < j; ++i)
			{
				title = title.Insert(2 * i + 1, space);
			}
			m_titleText.text = "M I L I T A R Y  C O U P  I N  " + title;

			// The previous played card and any affecting cards are destroyed before the new
			// temporary card is made, so repeated updates don't pile up cards.
			TwilightCardManager cardManager = GameObject.Find("/TwilightStruggle").GetComponent<TwilightCardManager>();
			ReturnCard();
			m_playedCard = cardManager.CreateTemporaryCard(result.coup_source_card_id);
			TwilightCard playedCard = m_playedCard.GetComponent<TwilightCard>();
			playedCard.MakeFacedown(false);
			if (m_cardLocator != null)
			{
				m_cardLocator.PlaceAnimateObject(m_playedCard.GetComponent<AnimateObject>());
			}
			m_playedCard.SetActive(true);

			// The left number is base operations plus bonus plus die adjustment; for example 3 + 1
			// + (-1) shows 3.
			int finalOPS = result.coup_operations_points + result.coup_operations_bonus;
			finalOPS += result.coup_die_roll_adjust;

			m_leftText.text = finalOPS.ToString();

			// Holds every modifier except the base operations and the die, and is added back with
			// the die face in the ops-used formulas below.
			int temporaryAdjust = result.coup_die_roll_adjust + result.coup_operations_bonus;

			//now display cards, if any, that are affecting OPS.
			int adjustIndex = 0;
			if (result.coup_operations_adjust_count > 0)
			{
				if (m_affectingCards == null)
				{
					m_affectingCards = new GameObject[m_affectingCardLocators.Length];
				}
				for (; adjustIndex < result.coup_operations_adjust_count; ++adjustIndex)
				{
					// Each entry packs a card id in the low 16 bits and a player ID in the high 16
					// bits. For example 0x0002006E gives card 110 from player 2. Ids below 100
					// hide their slot, and player 0 leaves the card icon background unchanged.
					int cardId   = result.coup_operations_adjust_id[adjustIndex] & 0xFFFF;
					int cardPlayer = (result.coup_operations_adjust_id[adjustIndex] >> 16) & 0xFFFF;
					if (cardId >= 100)
					{
						if (m_affectingCards[adjustIndex] != null)
						{
							DestroyImmediate(m_affectingCards[adjustIndex]);
						}
						GameObject card = cardManager.CreateTemporaryCard(cardId);
						if (card != null && cardPlayer != 0)
						{
							TwilightCard twilightCard = card.GetComponent<TwilightCard>();
							if (twilightCard != null)
							{
								EPlayer player = twilightStruggle.m_GameWorld.GetSuperpowerFromPlayerID(cardPlayer);
								cardManager.SetCardIconBackground(twilightCard, player);
							}
						}
						m_affectingCardLocators[adjustIndex].PlaceAnimateObject(card.GetComponent<AnimateObject>());
						card.SetActive(true);
						m_affectingCardLocators[adjustIndex].gameObject.SetActive(true);
						m_affectingCards[adjustIndex] = card;
					}
					else
					{
						m_affectingCardLocators[adjustIndex].gameObject.SetActive(false);
					}
				}
			}
			// adjustIndex continues from the loop above, so every locator past the last adjust
			// entry is switched off, including all of them when the count is zero.
			for (; adjustIndex < m_affectingCardLocators.Length; ++adjustIndex)
			{
				m_affectingCardLocators[adjustIndex].gameObject.SetActive(false);
			}
			
			// Setup consolidated displays.
			if (m_countryBefore != null)
			{
				DestroyImmediate(m_countryBefore);
			}
			m_countryBefore = Country.CreateTemporaryCountry(countryDefIndex);
			if (m_countryBefore != null)
			{
				Country country = m_countryBefore.GetComponent<Country>();
				if (country != null)
				{
					country.SetStabilityValue(result.coup_country_stability);
					country.SetInfluence(result.coup_country_before_influence_ussr, result.coup_country_before_influence_usa);
				}
				
				m_countryBefore.transform.SetParent(m_centerCountryLocator.transform, false);
				m_countryBefore.transform.localPosition = Vector3.zero;
			}
			
			m_centerText.text = result.coup_stability_target.ToString();
			m_rightText.text = result.coup_gain_military_ops.ToString();

			// A nonzero reroll value selects the reroll comparison. Otherwise a nonzero rollResult
			// selects the single result view, and zero selects the six-face preview.
			if (result.coup_die_reroll != 0)
			{
				// Show display Result.
				m_rightSidePreview.SetActive(false);
				m_DisplayResult.SetActive(false);
				m_DisplayReroll.SetActive(true);
				
				if (m_countryAfter != null)
				{
					DestroyImmediate(m_countryAfter);
				}
				m_countryAfter = Country.CreateTemporaryCountry(countryDefIndex);
				if (m_countryAfter != null)
				{
					m_countryAfter.transform.SetParent(m_DisplayRerollCountryLocator.transform, false);
					m_countryAfter.transform.localPosition = Vector3.zero;

					// Adjust the influence.
					int opsUsed = result.coup_operations_points + temporaryAdjust + rollResult - result.coup_stability_target;
					if (opsUsed < 0)
					{
						opsUsed = 0;
					}
					int influenceUSSR = result.coup_country_before_influence_ussr;
					int influenceUSA  = result.coup_country_before_influence_usa;
					if (usa)
					{
						if (opsUsed > influenceUSSR)
						{
							influenceUSA += (opsUsed - influenceUSSR);
							influenceUSSR = 0;
						}
						else
						{
							influenceUSSR -= opsUsed;
						}
					}
					else
					{
						if (opsUsed > influenceUSA)
						{
							influenceUSSR += (opsUsed - influenceUSA);
							influenceUSA = 0;
						}
						else
						{
							influenceUSA -= opsUsed;
						}
					}

					Country country = m_countryAfter.GetComponent<Country>();
					if (country != null)
					{
						country.SetStabilityValue(result.coup_country_stability);
						country.SetInfluence(influenceUSSR, influenceUSA);
					}
				}

				// Success means the total is strictly greater than the target; equal counts as
				// FAILURE. The two flags differ only in which die value they add.
				bool success = result.coup_operations_points + result.coup_operations_bonus + result.coup_die_roll_adjust + result.coup_die_reroll - result.coup_stability_target > 0;
				string messageReroll = success ? "SUCCESS!" : "FAILURE...";

				bool successFinal = result.coup_operations_points + result.coup_operations_bonus + result.coup_die_roll_adjust + result.coup_die_result - result.coup_stability_target > 0;
				string messageFinal = successFinal ? "SUCCESS!" : "FAILURE...";

				UpdateRerollDie(result.coup_die_reroll, result.coup_die_result, usa, messageReroll, messageFinal);
				// The sound follows the final die, not the rerolled one.
				twilightStruggle.m_musicHandler.PlaySoundEffect(successFinal ? SoundEffects.COUP_SUCCESS : SoundEffects.COUP_FAIL);
			}
			else if (rollResult != 0)
			{
				// Show display Result.
				m_rightSidePreview.SetActive(false);
				m_DisplayResult.SetActive(true);
				m_DisplayReroll.SetActive(false);

				if (m_countryAfter != null)
				{
					DestroyImmediate(m_countryAfter);
				}
				m_countryAfter = Country.CreateTemporaryCountry(countryDefIndex);
				if (m_countryAfter != null)
				{
					m_countryAfter.transform.SetParent(m_DisplayResultCountryLocator.transform, false);
					m_countryAfter.transform.localPosition = Vector3.zero;

					// Adjust the influence.
					int opsUsed = result.coup_operations_points + temporaryAdjust + rollResult - result.coup_stability_target;
					if (opsUsed < 0)
					{
						opsUsed = 0;
					}
					int influenceUSSR = result.coup_country_before_influence_ussr;
					int influenceUSA  = result.coup_country_before_influence_usa;
					if (usa)
					{
						if (opsUsed > influenceUSSR)
						{
							influenceUSA += (opsUsed - influenceUSSR);
							influenceUSSR = 0;
						}
						else
						{
							influenceUSSR -= opsUsed;
						}
					}
					else
					{
						if (opsUsed > influenceUSA)
						{
							influenceUSSR += (opsUsed - influenceUSA);
							influenceUSA = 0;
						}
						else
						{
							influenceUSA -= opsUsed;
						}
					}

					Country country = m_countryAfter.GetComponent<Country>();
					if (country != null)
					{
						country.SetStabilityValue(result.coup_country_stability);
						country.SetInfluence(influenceUSSR, influenceUSA);
					}
				}

				// Update Res Die Result
				bool success = result.coup_operations_points + result.coup_operations_bonus + result.coup_die_roll_adjust + result.coup_die_result - result.coup_stability_target > 0;
				string message = success ? "SUCCESS!" : "FAILURE...";
				UpdateResultDie(result.coup_die_result, usa, message);
				twilightStruggle.m_musicHandler.PlaySoundEffect(success ? SoundEffects.COUP_SUCCESS : SoundEffects.COUP_FAIL );
			}
			else
			{
				// Show display preview mode.
				m_rightSidePreview.SetActive(true);
				m_DisplayResult.SetActive(false);
				m_DisplayReroll.SetActive(false);

				int currentStability = result.coup_country_stability;
				if (usa)
				{
					for (int i = 0; i < 6; i++)
					{
						int roll = i + 1;

						// Adjust the influence.
						int opsUsed = result.coup_operations_points + temporaryAdjust + roll - result.coup_stability_target;
						if (opsUsed < 0)
						{
							opsUsed = 0;
						}

						int diffUSA = 0;
						int influenceAfter = 0;

						// If the ops used exceed the USSR's influence, the USSR is wiped out and
						// the USA total is shown, flagged when it reaches stability. Otherwise the
						// remaining USSR influence is shown, flagged when its lead over the USA
						// reaches stability. For example, with USSR 3, USA 0, stability 2 and ops
						// used 1, the preview shows USSR 2, flagged since 2 - 0 >= 2.
						if (opsUsed > result.coup_country_before_influence_ussr)
						{
							diffUSA = opsUsed - result.coup_country_before_influence_ussr;
							opsUsed = result.coup_country_before_influence_ussr;
							
							m_rolls [i].SetInfluenceUSA(result.coup_country_before_influence_usa + diffUSA, ((result.coup_country_before_influence_usa + diffUSA) >= currentStability));
						}
						else
						{
							diffUSA = 0;
							influenceAfter = result.coup_country_before_influence_ussr - opsUsed;
							m_rolls [i].SetInfluenceUSSR(influenceAfter, ((influenceAfter - result.coup_country_before_influence_usa) >= currentStability));
						}
					}
				}
				else
				{
					for (int i = 0; i < 6; i++)
					{
						int roll = i + 1;

						// Adjust the influence.
						int opsUsed = result.coup_operations_points + temporaryAdjust + roll - result.coup_stability_target;
						if (opsUsed < 0)
						{
							opsUsed = 0;
						}

						int diffUSSR = 0;
						int influenceAfter = 0;

						// Mirror of the USA loop with the sides swapped: the USSR gains any excess
						// over the US influence, or the US keeps what remains.
						if (opsUsed > result.coup_country_before_influence_usa)
						{
							diffUSSR = opsUsed - result.coup_country_before_influence_usa;
							opsUsed = result.coup_country_before_influence_usa;

							m_rolls [i].SetInfluenceUSSR(result.coup_country_before_influence_ussr + diffUSSR, ((result.coup_country_before_influence_ussr + diffUSSR) >= currentStability));
						}
						else
						{
							diffUSSR = 0;
							influenceAfter = result.coup_country_before_influence_usa - opsUsed;
							m_rolls [i].SetInfluenceUSA(influenceAfter, ((influenceAfter - result.coup_country_before_influence_ussr) >= currentStability));
						}
					}
				}
			}

			// The pending level from the native library is lowered by the coup's degrade amount;
			// the check after the text forces the warning once it reaches 1 or below.
			int defconNeeded = TwilightLib.GetPendingDefconLevel(currentPlayerID);
			string defconText;
			Color defconColor;
			// The Cuban Missile Crisis case takes precedence over the degrade text and always sets
			// the warning, naming the coup player's side as the loser.
			if (result.coup_cuban_missile_crisis != 0)
			{
				defconText = "WARNING!\nCuban Missile Crisis!\n" + ((usa) ? "US" : "USSR") + " will Lose the Game!\n";
				defconColor = new Color32(248, 0, 34, 255);
				bDefconWarning = true;
			}
			else if (result.coup_degrade_defcon > 0)
			{
				defconNeeded -= result.coup_degrade_defcon;
				// For example, DEFCON 3 degraded by 1 reads "will degrade to 2". A result of 1 or
				// below adds a loss line for the phasing player's side and sets the warning.
				int defconAfter = result.coup_current_defcon - result.coup_degrade_defcon;
				defconText = "DEFCON Status\nwill degrade to " + defconAfter.ToString() + "!";
				if (defconAfter <= 1)
				{
					defconText += "\n" + ((twilightStruggle.m_GameWorld.GetSuperpowerFromPlayerID(result.coup_phasing_player) == EPlayer.US) ? "US" : "USSR") + " will Lose the Game!\n";
					bDefconWarning = true;
				}
				defconColor = new Color32(248, 0, 34, 255);
			}
			else
			{
				// With no degrade the status text stays light grey and doesn't by itself set the
				// warning; only the defconNeeded check can.
				defconText = "DEFCON Status\nwill remain at " + result.coup_current_defcon.ToString();
				defconColor = new Color32(240, 240, 240, 255);
			}
			m_defconText.color = defconColor;
			m_defconText.text = defconText;
			m_defcon.SetActive(true);

			if (defconNeeded <= 1)
			{
				bDefconWarning = true;
			}
		}
		// Reached on both paths, so the pinned handle is released even when the player ID is -1.
		dataHandle.Free();

		// A nonzero rollResult puts the buttons in result mode; zero gives the Cancel and Roll
		// set, with the warning variant if any DEFCON check above set it.
		ShowPopupButtons( (rollResult != 0), bDefconWarning );
	}


	/// <summary>
	/// Destroys the played card and every stored affecting card and nulls their fields, keeping the
	/// array so UpdateDisplay can reuse it.
	/// </summary>
	public void ReturnCard()
	{
		if (m_playedCard != null)
		{
			DestroyImmediate(m_playedCard);
			m_playedCard = null;
		}
		if (m_affectingCards != null)
		{
			for (int i = 0; i < m_affectingCards.Length; ++i)
			{
				if (m_affectingCards[i] != null)
				{
					DestroyImmediate(m_affectingCards[i]);
					m_affectingCards[i] = null;
				}
			}
		}
	}
}
