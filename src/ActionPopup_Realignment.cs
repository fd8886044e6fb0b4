using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class ActionPopup_Realignment : Popup_Base
{
	/// <summary>
	/// size in bytes of the buffer handed to the native call for the country state.
	/// </summary>
	public const int k_maxDataSize = 256;

	public ProbabilityResult[] m_rolls;

	// the US flags
	public CountryFlag[] m_USAflags;

	// the USSR flags
	public CountryFlag[] m_USSRflags;

	// the locators for the cards that affect the outcome
	public AnimationLocator[] m_affectingCardLocators;

	// child of PopupCentered, toggle this to show and hide the display
	public GameObject m_USSR_Display;

	// child of PopupCentered, toggle this to show and hide the display
	public GameObject m_USA_Display;

	// the title bar text
	public Text m_titleText;

	// the left side text
	public Text m_leftText;

	// the right side text
	public Text m_rightText;

	// the locator to place the country in the middle of the display
	public GameObject m_centerCountryLocator;

	// the locator to show the results country
	public GameObject m_rightCountryLocator;

	// the right side probabilities
	public GameObject m_rightSidePreview;

	// the right side results
	public GameObject m_rightSideResult;

	// in preview state, use this for the US die
	public GameObject m_blueDie;

	// in preview state, use this for the USSR die
	public GameObject m_redDie;

	// in results state, use this for both dice
	public GameObject m_centerDie;

	// blue color for US
	public Color m_colorBlue;

	// red color for USSR
	public Color m_colorRed;

	// list of die sprites
	public Sprite[] m_dieSprites;

	// the message displayed under the dice
	public GameObject m_dieMessageObj;
	public Text m_dieMessage;

	// the temporary card
	private GameObject[] m_affectingCards;

	// country that represents current world before realignment
	private GameObject m_countryBefore;

	// country that represents expected results
	private GameObject m_countryAfter;

	// the country that is being realigned
	private ushort m_SelectedRealignCountry;

	// ************************************************************
	// buttons for action popups

	// the cancel button
	[SerializeField]
	private GameObject m_ActionButton_Cancel;

	// the check button
	[SerializeField]
	private GameObject m_ActionButton_Check;

	// the roll button
	[SerializeField]
	private GameObject m_ActionButton_Roll;

	// the defcon warning button
	[SerializeField]
	private GameObject m_ActionButton_DefconWarning;

	// ************************************************************
	// overrides

	public override void ActivatePopup()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// buttons are hidden and temporary objects destroyed before the popup is deactivated.
	/// </summary>
	public override void DismissPopup()
	{
		HidePopupButtons();
		Reset();
		gameObject.SetActive(false);
	}

	public override void HandleTutorialFlags(uint tutorialFlags)
	{
		if ((tutorialFlags & (uint)ETutorialFlags.BLOCK_ALTERNATIVE) != 0)
		{
			if (m_ActionButton_Cancel != null) m_ActionButton_Cancel.SetActive(false);
		}
		if ((tutorialFlags & (uint)ETutorialFlags.BLOCK_COMMIT) != 0)
		{
			if (m_ActionButton_Roll != null) m_ActionButton_Roll.SetActive(false);

			if (m_ActionButton_DefconWarning != null) m_ActionButton_DefconWarning.SetActive(false);
		}
		if ((tutorialFlags & (uint)ETutorialFlags.BLOCK_RESULTS) != 0)
		{
			if (m_ActionButton_Check != null) m_ActionButton_Check.SetActive(false);
		}
		// checked last so it can turn the roll button back on after BLOCK_COMMIT hid it. Moving it
		// earlier changes the result when both bits are set.
		if ((tutorialFlags & (uint)ETutorialFlags.FORCE_COMMIT) != 0)
		{
			if (m_ActionButton_Roll != null) m_ActionButton_Roll.SetActive(true);

			if (m_ActionButton_DefconWarning != null) m_ActionButton_DefconWarning.SetActive(false);
		}
	}

	public void HidePopupButtons()
	{
		if (m_ActionButton_Cancel != null) m_ActionButton_Cancel.SetActive(false);
		if (m_ActionButton_Roll != null) m_ActionButton_Roll.SetActive(false);
		if (m_ActionButton_Check != null) m_ActionButton_Check.SetActive(false);
	}

	public void ShowPopupButtons(bool bIsResult, bool bDefconWarning)
	{
		if (bIsResult)
		{
			if (m_ActionButton_Check != null) m_ActionButton_Check.SetActive(true);
			if (m_ActionButton_Cancel != null) m_ActionButton_Cancel.SetActive(false);
			if (m_ActionButton_Roll != null) m_ActionButton_Roll.SetActive(false);
			if (m_ActionButton_DefconWarning != null) m_ActionButton_DefconWarning.SetActive(false);
		}
		else
		{
			if (m_ActionButton_Cancel != null) m_ActionButton_Cancel.SetActive(true);
			if (m_ActionButton_Roll != null) m_ActionButton_Roll.SetActive(true);
			if (m_ActionButton_DefconWarning != null) m_ActionButton_DefconWarning.SetActive(bDefconWarning);
			if (m_ActionButton_Check != null) m_ActionButton_Check.SetActive(false);
		}
	}

	public override void OnActionButtonCancel()
	{
		if (GameOptions.IsSelectableHint(40961))
		{
			GameOptions.SelectOptionByHint(40961);
		}
		m_PopupManager.SetPopup(EPopups.NONE);
	}

	public override void OnActionButtonCheck()
	{
		m_PopupManager.SetPopup(EPopups.NONE);
	}

	public override void OnActionButtonRoll()
	{
		// 0 means no country selected, which is the state after Reset.
		if (m_SelectedRealignCountry != 0 && GameOptions.IsSelectableInstanceID(m_SelectedRealignCountry))
		{
			GameOptions.SelectOptionByInstanceID(m_SelectedRealignCountry);
		}
		m_PopupManager.SetPopup(EPopups.NONE);
	}

	public void Reset()
	{
		if (m_affectingCards != null)
		{
			for (int i = 0; i < m_affectingCards.Length; ++i)
			{
				if (m_affectingCards[i] != null)
				{
					UnityEngine.Object.DestroyImmediate(m_affectingCards[i]);
					m_affectingCards[i] = null;
				}
			}
		}

		if (m_countryBefore != null)
		{
			UnityEngine.Object.DestroyImmediate(m_countryBefore);
			m_countryBefore = null;
		}

		if (m_countryAfter != null)
		{
			UnityEngine.Object.DestroyImmediate(m_countryAfter);
			m_countryAfter = null;
		}

		// clearing this means a roll after dismissal selects nothing.
		m_SelectedRealignCountry = 0;
	}

	// dieResult = power that made the action (has the card), message = the display message below the dice
	public void DisplaySingle(int dieResult, bool bIsUSA, string message)
	{
		m_blueDie.SetActive(false);
		m_redDie.SetActive(false);
		m_centerDie.SetActive(true);

		// values outside 1..6 keep whatever sprite the die showed before.
		if (dieResult > 0 && dieResult < 7)
		{
			Image result = m_centerDie.GetComponent<Image>();
			result.color = (bIsUSA ? m_colorBlue : m_colorRed);
			result.sprite = m_dieSprites[dieResult - 1];
		}

		// message must not be null. An empty string hides the message line.
		if (message.Length > 0)
		{
			m_dieMessageObj.SetActive(true);
			m_dieMessage.text = message;
		}
		else
		{
			m_dieMessageObj.SetActive(false);
		}
	}

	// dieResultUS in blue, dieResultUSSR in red
	public void DisplayDouble(int dieResultUS, int dieResultUSSR)
	{
		m_blueDie.SetActive(true);
		m_redDie.SetActive(true);
		m_centerDie.SetActive(false);

		if (dieResultUS > 0 && dieResultUS < 7)
		{
			Image result = m_blueDie.GetComponent<Image>();
			result.sprite = m_dieSprites[dieResultUS - 1];
		}

		if (dieResultUSSR > 0 && dieResultUSSR < 7)
		{
			Image result = m_redDie.GetComponent<Image>();
			result.sprite = m_dieSprites[dieResultUSSR - 1];
		}
	}

	// update the display
	public void UpdateDisplay(int currentPlayerID, int countryDefIndex, TwilightStruggle ts)
	{
		// -1 leaves the popup untouched, including the selected country.
		if (currentPlayerID == -1)
		{
			return;
		}

		// stored before the data fetch, so the roll button targets this country even if the fetch
		// fails below.
		m_SelectedRealignCountry = (ushort)countryDefIndex;

		// get the country info
		byte[] unmanagedInfo = new byte[k_maxDataSize];
		// pinned so the native call can write into a fixed address. Every exit after this point
		// must call Free.
		GCHandle pinnedArray = GCHandle.Alloc(unmanagedInfo, GCHandleType.Pinned);
		IntPtr pointer = pinnedArray.AddrOfPinnedObject();
		int count = TwilightLib.GetGamePlayerRealignmentCountryState(currentPlayerID, countryDefIndex, pointer, k_maxDataSize);
		// on a zero count the previous display and buttons are left as they were. Only the handle
		// is released.
		if (count == 0) // if no valid info found, remove this thing
		{
			pinnedArray.Free();
			return;
		}
		GameData.PlayerRealignmentCountryState state = (GameData.PlayerRealignmentCountryState)Marshal.PtrToStructure(pointer, typeof(GameData.PlayerRealignmentCountryState));

		// show/hide the accept button, enable/disable the defcon warning button
		int pendingDefcon = TwilightLib.GetPendingDefconLevel(currentPlayerID);
		// die results of 0 mean not rolled yet. The popup is in result state only when both dice
		// are non-zero.
		ShowPopupButtons((state.realign_die_result_ussr != 0 && state.realign_die_result_usa != 0), (pendingDefcon <= 1));

		// play a sound unless the local player's own realignment has already been rolled
		if (state.realign_die_result_ussr == 0 || state.realign_die_result_usa == 0 || ts.m_GameWorld.GetSuperpowerFromPlayerID(state.realign_player_index) != GameWorld.m_LocalPlayerSuperpower)
		{
			ts.m_musicHandler.PlaySoundEffect(SoundEffects.Realignment);
		}

		// change the color of the display by swapping active GameObjects
		bool bIsUSA = (ts.m_GameWorld.GetSuperpowerFromPlayerID(state.realign_player_index) == EPlayer.US);
		Colorize(bIsUSA);
		if (m_USSR_Display != null) m_USSR_Display.SetActive(!bIsUSA);
		if (m_USA_Display != null) m_USA_Display.SetActive(bIsUSA);

		// update the country name spacing the letters with extra space characters
		string name = Country.GetCountryDisplayName(countryDefIndex).ToUpper();
		string space = " ";
		// each insert goes after a letter at 2*i+1, e.g. "CUBA" becomes "C U B A " with a trailing
		// space.
		for (int i = 0, len = name.Length; i < len; ++i)
		{
			name = name.Insert(2 * i + 1, space);
		}

		// update the title string
		m_titleText.text = "R E A L I G N M E N T  I N  " + name;

		// get the card manager to create a new card
		TwilightCardManager cardManager = ts.gameObject.GetComponent<TwilightCardManager>();

		// show the country in the default clear state
		if (m_countryBefore != null)
		{
			GameObject.DestroyImmediate(m_countryBefore);
		}

		m_countryBefore = Country.CreateTemporaryCountry(countryDefIndex);
		if (m_countryBefore != null)
		{
			Country countryComp = m_countryBefore.GetComponent<Country>();
			if (countryComp != null)
			{
				// reset back to the proper state
				countryComp.SetInfluence(state.realign_country_before_influence_ussr, state.realign_country_before_influence_usa);
			}

			// place it at the center locator
			m_countryBefore.transform.SetParent(m_centerCountryLocator.transform, false);
			m_countryBefore.transform.localPosition = Vector3.zero;
		}

		// show the adjacent flags

		string adjacentName;
		TempCountryManager tcm = GameObject.Find("/TempCountryManager").GetComponent<TempCountryManager>();
		// six adjacency slots per side. A 0 entry is an empty slot and hides that flag, so both
		// flag arrays need at least six entries.
		for (int i = 0; i < 6; ++i)
		{
			if (state.realign_adjacent_control_usa[i] == 0) // no adjacent control
			{
				(m_USAflags[i].flagImage).gameObject.SetActive(false);
			}
			else // adjacent control
			{
				(m_USAflags[i].flagImage).gameObject.SetActive(true);
				adjacentName = Country.GetCountryDisplayName(state.realign_adjacent_control_usa[i]);
				m_USAflags[i].flagImage.sprite = tcm.GetFlag(adjacentName);
				m_USAflags[i].tooltip.m_tooltipText = adjacentName;
			}

			if (state.realign_adjacent_control_ussr[i] == 0) // no adjacent control
			{
				(m_USSRflags[i].flagImage).gameObject.SetActive(false);
			}
			else // adjacent control
			{
				(m_USSRflags[i].flagImage).gameObject.SetActive(true);
				adjacentName = Country.GetCountryDisplayName(state.realign_adjacent_control_ussr[i]);
				m_USSRflags[i].flagImage.sprite = tcm.GetFlag(adjacentName);
				m_USSRflags[i].tooltip.m_tooltipText = adjacentName;
			}
		}

		// update the labels
		int leftmod = state.realign_die_roll_adjust_usa + state.realign_die_roll_bonus_usa;
		int rightmod = state.realign_die_roll_adjust_ussr + state.realign_die_roll_bonus_ussr;
		// zero is shown as "+0".
		m_leftText.text = ((leftmod >= 0) ? "+" : "") + leftmod.ToString();
		m_rightText.text = ((rightmod >= 0) ? "+" : "") + rightmod.ToString();

		// modify the affecting cards
		int adjustIndex = 0;
		if (state.realign_die_roll_adjust_count > 0)
		{
			if (m_affectingCards == null)
			{
				// sized once to the locator count. adjust_count must not exceed the number of
				// locators.
				m_affectingCards = new GameObject[m_affectingCardLocators.Length];
			}

			for (; adjustIndex < state.realign_die_roll_adjust_count; ++adjustIndex)
			{
				// low 16 bits hold the card number, high 16 bits the player id, e.g. 0x00020065
				// gives card 101 and player 2.
				int card_num = (state.realign_die_roll_adjust_id[adjustIndex] & 0x0000FFFF);
				int player_id = ((state.realign_die_roll_adjust_id[adjustIndex] >> 16) & 0x0000FFFF);

				// entries below 100 hide their locator instead of showing a card.
				if (card_num >= 100) // valid card number?
				{
					if (m_affectingCards[adjustIndex] != null)
					{
						UnityEngine.Object.DestroyImmediate(m_affectingCards[adjustIndex]);
					}

					GameObject card = cardManager.CreateTemporaryCard(card_num);
					if (card != null)
					{
						// set the proper superpwoer icon
						if (player_id != 0)
						{
							TwilightCard card_comp = card.GetComponent<TwilightCard>();
							if (card_comp != null)
							{
								EPlayer player = ts.m_GameWorld.GetSuperpowerFromPlayerID(player_id);
								cardManager.SetCardIconBackground(card_comp, player);
							}
						}
						m_affectingCardLocators[adjustIndex].PlaceAnimateObject(card.GetComponent<AnimateObject>(), true, false, false);
						card.SetActive(true);
						m_affectingCardLocators[adjustIndex].gameObject.SetActive(true);
					}
					m_affectingCards[adjustIndex] = card;
				}
				else
				{
					m_affectingCardLocators[adjustIndex].gameObject.SetActive(false);
				}
			}
		}
		// remove any cards not being used
		for (; adjustIndex < m_affectingCardLocators.Length; ++adjustIndex)
		{
			m_affectingCardLocators[adjustIndex].gameObject.SetActive(false);
		}

		if (state.realign_die_result_ussr != 0 && state.realign_die_result_usa != 0)
		{
			// if roll was already made, show the result

			int finalresult = leftmod + state.realign_die_result_usa - (rightmod + state.realign_die_result_ussr);
			bool bUSAwins = (finalresult > 0);

			m_rightSidePreview.SetActive(false);
			m_rightSideResult.SetActive(true);

			// modify the country
			if (m_countryAfter != null)
			{
				UnityEngine.Object.DestroyImmediate(m_countryAfter);
			}

			m_countryAfter = Country.CreateTemporaryCountry(countryDefIndex);
			if (m_countryAfter != null)
			{
				// position it
				m_countryAfter.transform.SetParent(m_rightCountryLocator.transform, false);
				m_countryAfter.transform.localPosition = Vector3.zero;

				Country countryComp = m_countryAfter.GetComponent<Country>();

				int amt = Mathf.Abs(finalresult);
				if (bUSAwins)
				{
					if (countryComp != null)
					{
						// set the influence
						countryComp.SetInfluence(state.realign_country_before_influence_ussr - amt, state.realign_country_before_influence_usa);
					}

					// finalresult is reused to hold the capped loss shown in the message, not the
					// signed margin.
					finalresult = Math.Min(state.realign_country_before_influence_ussr, amt);
				}
				else
				{
					if (countryComp != null)
					{
						// set the influence
						countryComp.SetInfluence(state.realign_country_before_influence_ussr, state.realign_country_before_influence_usa - amt);
					}

					finalresult = Math.Min(state.realign_country_before_influence_usa, amt);
				}
			}

			// show the dice
			DisplayDouble(state.realign_die_result_usa, state.realign_die_result_ussr);

			// show the message
			if (m_dieMessageObj != null)
			{
				m_dieMessageObj.SetActive(true);
			}
			if (m_dieMessage != null)
			{
				if (finalresult != 0)
				{
					ts.m_musicHandler.PlaySoundEffect((bIsUSA == bUSAwins) ? SoundEffects.DieRollSuccess : SoundEffects.DieRollFailure);
					m_dieMessage.text = ((bUSAwins) ? "USSR LOSES " : "USA LOSES ") + finalresult.ToString();
				}
				else
				{
					ts.m_musicHandler.PlaySoundEffect(SoundEffects.DieRollFailure);
					m_dieMessage.text = "NO CHANGE";
				}
			}
		}
		else
		{
			m_rightSidePreview.SetActive(true);
			m_rightSideResult.SetActive(false);

			List<ProbRes> calcprob = new List<ProbRes>();
			bool bDisplayUSA;
			int diff;
			// offset is the USA die minus the USSR die. Of the 36 die pairs, 6 - |offset| give
			// each offset (0 gives 6 pairs, ±5 give 1), so the eleven offsets cover all 36.
			for (int offset = -5; offset <= 5; ++offset)
			{
				// what will the rolls be for this combo?
				int final1 = leftmod + (offset > 0 ? offset : 0);
				int final2 = rightmod + (offset < 0 ? Mathf.Abs(offset) : 0);

				// who wins?
				if (final1 > final2)
				{
					// USA win, display influence lost by USSR
					diff = final1 - final2;
					// loss is capped at the influence the losing side holds before the roll, e.g.
					// a margin of 4 against 2 influence shows a loss of 2.
					if (diff > state.realign_country_before_influence_ussr)
					{
						diff = state.realign_country_before_influence_ussr;
					}
					bDisplayUSA = false;
				}
				else
				{
					// USSR wins, display influence lost by USA
					diff = final2 - final1;
					if (diff > state.realign_country_before_influence_usa)
					{
						diff = state.realign_country_before_influence_usa;
					}
					bDisplayUSA = true;
				}

				// add to list
				int findex = calcprob.FindIndex((ProbRes test) => { return (test.infLost == diff && diff == 0) || (test.bDisplayUSA == bDisplayUSA && test.infLost == diff); });
				if (findex == -1)
				{
					ProbRes add;
					add.bDisplayUSA = bDisplayUSA;
					add.infLost = diff;
					add.chances = 6 - Mathf.Abs(offset);
					calcprob.Add(add);
				}
				else
				{
					ProbRes update = calcprob[findex];
					update.chances = update.chances + 6 - Mathf.Abs(offset);
					calcprob[findex] = update;
				}
			}

			// sort
			calcprob.Sort(SortProbabilities);

			// only as many outcomes as there are m_rolls rows are shown, most likely first. Spare
			// rows are hidden.
			for (int i = 0; i < m_rolls.GetLength(0); ++i)
			{
				if (i >= calcprob.Count || calcprob[i].chances == 0)
				{
					m_rolls[i].group.SetActive(false);
				}
				else
				{
					m_rolls[i].group.SetActive(true);
					// chances are out of 36, e.g. 6 gives 16.7%.
					double prob = (double)calcprob[i].chances / 36.0 * 100.0;
					m_rolls[i].text.text = ((float)prob).ToString("F1") + '%';
					if (calcprob[i].infLost == 0)
					{
						m_rolls[i].influenceDisplay.SetZeroInfluence();
					}
					else if (calcprob[i].bDisplayUSA)
					{
						m_rolls[i].influenceDisplay.SetInfluenceUSA(-1 * calcprob[i].infLost, false);
					}
					else
					{
						m_rolls[i].influenceDisplay.SetInfluenceUSSR(-1 * calcprob[i].infLost, false);
					}
				}
			}
		}

		// free back up the memory we allocated pinning the actual struct
		// This should be the last bit of code in this function, just in case we exited out early.
		pinnedArray.Free();
	}

	public struct ProbRes
	{
		public int chances;
		public bool bDisplayUSA;
		public int infLost;
	}

	/// <summary>
	/// larger chances sort first.
	/// </summary>
	private static int SortProbabilities(ProbRes i1, ProbRes i2)
	{
		return i2.chances - i1.chances;
	}

	[Serializable]
	public struct CountryFlag
	{
		public Image flagImage;
		public Tooltip_Location tooltip;
	}

	[Serializable]
	public struct ProbabilityResult
	{
		public GameObject group;
		public Text text;
		public GenericInfluence influenceDisplay;
	}

};
