/*
 * Shows a choice or result panel for one card. A temporary copy of the card is built and placed on
 * the panel. Then either option buttons tied to the game's option list, or a dice result for both
 * superpowers, are filled in. UpdateDisplayDecision, UpdateDisplayUseAbility and
 * UpdateDisplayResult each set the visible action buttons, call SetUpCard and then fill the
 * buttons or dice. A pressed option goes to GameOptions, chosen either by its position in the
 * option list or by its hint value, and the popup manager is then told to clear the popup. Opening
 * and closing go through SetActive, which drives the animator; LateUpdate deactivates the object
 * once the close animation ends, and closing destroys the temporary card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActionPopup_YesNo : Popup_Base
{
	/// <summary>
	/// Both popup-manager hooks go through SetActive, so opening and closing always drive the
	/// animator and reset the hidden state there.
	/// </summary>
	public override void ActivatePopup()
	{
		this.SetActive(true);
	}

	public override void DismissPopup()
	{
		this.SetActive(false);
	}

	/// <summary>
	/// Where the temporary card is placed; when unassigned, SetUpCard still shows the card but does
	/// not position it.
	/// </summary>
	public AnimationLocator m_cardLocator;

	public Text m_titleText;

	public Text m_descText;

	public Text m_rightText;

	/// <summary>
	/// Small option buttons; UpdateDisplayResult hides the first six and the region list fills
	/// indices 0 to 5, so the array needs at least six entries.
	/// </summary>
	public ActionPopup_YesNo.YesNoButton[] m_buttons;

	/// <summary>
	/// Large option buttons, filled in order by the setup methods, with unused ones hidden; the
	/// two-button layout and UpdateDisplayResult touch indices 0 and 1, so at least two are needed.
	/// </summary>
	public ActionPopup_YesNo.YesNoButton[] m_buttonsLarge;

	public GameObject m_scrollbar;

	public GameObject m_USSR_Display;

	public GameObject m_USA_Display;

	public Animator m_animator;

	public GameObject m_checkButton;

	public GameObject m_cancelButton;

	public GameObject m_rollButton;

	public GameObject m_hideButton;

	public GameObject m_buttonSpacer;

	public Image[] m_buttonImages;

	public Sprite[] m_buttonThemeSprites;

	public GameObject m_diceRollGroup;

	public GameObject m_blueDie;

	public GameObject m_redDie;

	public GameObject m_centerDie;

	public Color m_colorBlue;

	public Color m_colorRed;

	/// <summary>
	/// Die faces in order, so a roll of n uses index n - 1.
	/// </summary>
	public Sprite[] m_dieSprites;

	public GameObject m_dieMessageObj;

	public Text m_dieMessage;

	public Text m_leftDieModifier;

	public Text m_rightDieModifier;

	public Text m_leftDieFinal;

	public Text m_rightDieFinal;

	/// <summary>
	/// Temporary card made by SetUpCard and owned here until ReturnCard destroys it.
	/// </summary>
	private GameObject m_playedCard;

	/// <summary>
	/// Mirrors the animator's IsHidden flag so GetIsHidden can answer without querying the
	/// animator.
	/// </summary>
	private bool m_bIsHidden;

	public override void OnActionButtonCancel()
	{
		this.m_PopupManager.SetPopup(EPopups.NONE);
	}

	public override void OnActionButtonCheck()
	{
		this.m_PopupManager.SetPopup(EPopups.NONE);
	}

	/// <summary>
	/// Closing leaves the object active so the close animation can play; once IsOpen and InTrans
	/// are both off and the current state on layer 0 has played past its end (normalised time above
	/// 1), the object is switched off.
	/// </summary>
	public void LateUpdate()
	{
		if (!this.m_animator.GetBool("IsOpen") && !this.m_animator.GetBool("InTrans"))
		{
			if (this.m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f)
			{
				base.gameObject.SetActive(false);
			}
		}
	}

	private string WordWrapOptionText(string option_textA)
	{
		string text = option_textA;
		int length = text.Length;
		if (length > 15)
		{
			int index = 15;
			while (index < length)
			{
				if (text[index] == ' ')
				{
					text = text.Remove(index, 1);
					text = text.Insert(index, "\n");
					index += 15;
				}
				else
				{
					index++;
				}
			}
		}
		return text;
	}

	public void DisplayDouble(int dieResultUS, int dieResultUSSR, string message)
	{
		this.m_diceRollGroup.SetActive(true);
		this.m_blueDie.SetActive(true);
		this.m_redDie.SetActive(true);
		this.m_centerDie.SetActive(false);
		// Results outside 1 to 6 leave the die on its previous face instead of indexing outside
		// the sprite array.
		if (dieResultUS > 0 && dieResultUS < 7)
		{
			Image imageBlue = this.m_blueDie.GetComponent<Image>();
			imageBlue.sprite = this.m_dieSprites[dieResultUS - 1];
		}
		if (dieResultUSSR > 0 && dieResultUSSR < 7)
		{
			Image imageRed = this.m_redDie.GetComponent<Image>();
			imageRed.sprite = this.m_dieSprites[dieResultUSSR - 1];
		}
		// An empty message hides the message line; message must not be null, because its Length is
		// read.
		if (message.Length > 0)
		{
			this.m_dieMessageObj.SetActive(true);
			this.m_dieMessage.text = message;
		}
		else
		{
			this.m_dieMessageObj.SetActive(false);
		}
	}

	/// <summary>
	/// Always clears the hidden state first, so a popup that is reopened or closed while hidden
	/// comes back visible. The object is activated even when closing, because the animator must run
	/// the close transition; LateUpdate switches it off afterwards.
	/// </summary>
	public void SetActive(bool bActive)
	{
		this.HidePopup(false);
		if (!bActive)
		{
			// Closing destroys the temporary card so the next SetUpCard starts fresh.
			this.Reset();
		}
		base.gameObject.SetActive(true);
		this.m_animator.SetBool("IsOpen", bActive);
		this.m_animator.SetTrigger("InTrans");
		if (this.m_buttonSpacer != null && !bActive)
		{
			this.m_buttonSpacer.SetActive(false);
		}
	}

	public void Reset()
	{
		this.ReturnCard(false);
	}

	/// <summary>
	/// The button spacer is shown only while the popup is hidden.
	/// </summary>
	private void HidePopup(bool bIsHidden)
	{
		this.m_animator.SetBool("IsHidden", bIsHidden);
		this.m_bIsHidden = bIsHidden;
		if (this.m_buttonSpacer != null)
		{
			this.m_buttonSpacer.SetActive(bIsHidden);
		}
	}

	/// <summary>
	/// The popup manager must accept the hide or restore first; when it refuses, both the local
	/// flag and the animator stay as they were.
	/// </summary>
	public void SetHideValue(bool bIsHidden)
	{
		if (bIsHidden)
		{
			if (!this.m_PopupManager.HideActivePopup(this))
			{
				return;
			}
		}
		else if (!this.m_PopupManager.RestoreHiddenPopup(this))
		{
			return;
		}
		this.HidePopup(bIsHidden);
	}

	public override bool GetIsHidden()
	{
		return this.m_bIsHidden;
	}

	/// <summary>
	/// Shows a finished dice contest for the card. Only the check and hide buttons remain, all
	/// option buttons are hidden, and each side's modifier and total are written with the USA on
	/// the left and the USSR on the right. Cards other than the two handled below get the card and
	/// numbers but no die faces or outcome text.
	/// </summary>
	public void UpdateDisplayResult(int cardID, int roll_USSR, int modify_USSR, int roll_USA, int modify_USA)
	{
		TwilightStruggle twilightStruggle = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
		twilightStruggle.m_musicHandler.PlaySoundEffect(SoundEffects.OpenTray);
		this.m_rollButton.SetActive(false);
		this.m_cancelButton.SetActive(false);
		this.m_checkButton.SetActive(true);
		this.m_hideButton.SetActive(true);
		if (this.m_buttonSpacer != null)
		{
			this.m_buttonSpacer.SetActive(false);
		}
		this.SetUpCard(cardID);
		this.m_buttonsLarge[0].m_base.SetActive(false);
		this.m_buttonsLarge[1].m_base.SetActive(false);
		this.m_rightText.text = "RESULT";
		for (int i = 0; i < 6; i++)
		{
			this.m_buttons[i].m_base.SetActive(false);
		}
		this.m_scrollbar.SetActive(false);
		// Zero and positive modifiers get a leading plus, while negatives keep their own minus: 2
		// gives "+2", 0 gives "+0", -1 gives "-1".
		this.m_leftDieModifier.text = ((modify_USA < 0) ? string.Empty : "+") + modify_USA;
		this.m_rightDieModifier.text = ((modify_USSR < 0) ? string.Empty : "+") + modify_USSR;
		this.m_leftDieFinal.text = (roll_USA + modify_USA).ToString();
		this.m_rightDieFinal.text = (roll_USSR + modify_USSR).ToString();
		switch ((ECard)cardID)
		{
		case ECard.OLYMPICGAMES:
			// The higher modified total wins and equal totals tie: USSR 4+1=5 against USA 3+2=5 is
			// a tie, while USSR 6+0=6 against USA 3+2=5 is a USSR win.
			if (roll_USSR + modify_USSR > roll_USA + modify_USA)
			{
				this.DisplayDouble(roll_USA, roll_USSR, "USSR Wins!");
				this.m_descText.text = "USSR Gains 2 VP";
			}
			else if (roll_USSR + modify_USSR < roll_USA + modify_USA)
			{
				this.DisplayDouble(roll_USA, roll_USSR, "USA Wins!");
				this.m_descText.text = "USA Gains 2 VP";
			}
			else
			{
				this.DisplayDouble(roll_USA, roll_USSR, "Tie");
				this.m_descText.text = "Olympics end in a Draw";
			}
			break;
		case ECard.SUMMIT:
			if (roll_USSR + modify_USSR > roll_USA + modify_USA)
			{
				this.DisplayDouble(roll_USA, roll_USSR, "USSR Wins!");
				this.m_descText.text = "USSR Gains 2 VP";
			}
			else if (roll_USSR + modify_USSR < roll_USA + modify_USA)
			{
				this.DisplayDouble(roll_USA, roll_USSR, "USA Wins!");
				this.m_descText.text = "USA Gains 2 VP";
			}
			else
			{
				this.DisplayDouble(roll_USA, roll_USSR, "Tie");
				this.m_descText.text = "Summit ends without incident";
			}
			break;
		}
	}

	/// <summary>
	/// Offers a decision for the card. Only the hide button is shown, because the choice is made
	/// through the option buttons, each of which closes the popup when pressed. Cards not listed
	/// below get the card and title but leave the buttons as they were.
	/// </summary>
	public void UpdateDisplayDecision(int cardID)
	{
		this.m_rollButton.SetActive(false);
		this.m_cancelButton.SetActive(false);
		this.m_checkButton.SetActive(false);
		this.m_hideButton.SetActive(true);
		if (this.m_buttonSpacer != null)
		{
			this.m_buttonSpacer.SetActive(false);
		}
		TwilightStruggle twilightStruggle = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
		twilightStruggle.m_musicHandler.PlaySoundEffect(SoundEffects.OpenTray);
		this.SetUpCard(cardID);
		this.m_rightText.text = "OPTIONS";
		switch ((ECard)cardID)
		{
		case ECard.OLYMPICGAMES:
			this.SetTwoButtonInterface(41200, "Participate", 41201, "Boycott");
			this.m_descText.text = "Participate in Olympic Games?";
			break;
		case ECard.WARGAMES:
			this.SetTwoButtonInterface(41200, "End the Game", 41201, "Keep Playing");
			this.m_descText.text = "Give your opponent 6 VP & end the game?";
			break;
		case ECard.CHERNOBYL:
		{
			// The region list uses the small buttons and selects by hint, so each button's hint is
			// set and m_bUseIndex cleared; the scrollbar is turned on for this longer list.
			for (int i = 0; i < this.m_buttonsLarge.Length; i++)
			{
				this.m_buttonsLarge[i].m_base.SetActive(false);
			}
			for (int j = 0; j < this.m_buttons.Length; j++)
			{
				this.m_buttons[j].m_base.SetActive(true);
				this.m_buttons[j].m_bUseIndex = false;
			}
			this.m_diceRollGroup.SetActive(false);
			this.m_buttons[0].m_text.text = "Africa";
			this.m_buttons[0].m_hint = 41092;
			this.m_buttons[1].m_text.text = "Asia";
			this.m_buttons[1].m_hint = 41090;
			this.m_buttons[2].m_text.text = "Central America";
			this.m_buttons[2].m_hint = 41093;
			this.m_buttons[3].m_text.text = "Europe";
			this.m_buttons[3].m_hint = 41089;
			this.m_buttons[4].m_text.text = "Middle East";
			this.m_buttons[4].m_hint = 41091;
			this.m_buttons[5].m_text.text = "South America";
			this.m_buttons[5].m_hint = 41094;
			this.m_descText.text = "Select a Region";
			this.m_scrollbar.SetActive(true);
			break;
		}
		case ECard.WARSAWPACTFORMED:
			this.SetChooseEffectInterface();
			this.m_descText.text = "Choose Effect:";
			break;
		case ECard.SOUTHAFRICANUNREST:
			this.SetChooseEffectInterface();
			this.m_descText.text = "Choose Effect:";
			break;
		}
	}

	/// <summary>
	/// The card instance ID is the card ID plus 100, matching the offset SetUpCard adds when it
	/// creates the temporary card. Only cancel is shown, so the player can back out without using
	/// an ability.
	/// </summary>
	public void UpdateDisplayUseAbility(TwilightCardInPlay cardInPlay)
	{
		int cardID = cardInPlay.GetSourceCard().GetCardInstanceID() - (int)CardDefinitions.ECardOffset.CARD_DEFINE_ECARD_OFFSET;
		this.m_rollButton.SetActive(false);
		this.m_cancelButton.SetActive(true);
		this.m_checkButton.SetActive(false);
		this.m_hideButton.SetActive(false);
		if (this.m_buttonSpacer != null)
		{
			this.m_buttonSpacer.SetActive(false);
		}
		TwilightStruggle twilightStruggle = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
		twilightStruggle.m_musicHandler.PlaySoundEffect(SoundEffects.OpenTray);
		this.SetUpCard(cardID);
		this.m_rightText.text = "OPTIONS";
		this.SetUseAbilityInterface(cardInPlay);
		this.m_descText.text = "Use Ability:";
	}

	/// <summary>
	/// m_bUseIndex decides whether the button selects by its stored position in the GameOptions
	/// list or by its hint value; either way the popup manager then clears the popup.
	/// </summary>
	public void OnButtonPressed(int index)
	{
		if (this.m_buttons[index].m_bUseIndex)
		{
			GameOptions.SelectOption(this.m_buttons[index].m_hintIndex);
		}
		else
		{
			GameOptions.SelectOptionByHint(this.m_buttons[index].m_hint);
		}
		this.m_PopupManager.SetPopup(EPopups.NONE);
	}

	/// <summary>
	/// Same selection rule as OnButtonPressed, applied to the large buttons.
	/// </summary>
	public void OnButtonPressedLarge(int index)
	{
		if (this.m_buttonsLarge[index].m_bUseIndex)
		{
			GameOptions.SelectOption(this.m_buttonsLarge[index].m_hintIndex);
		}
		else
		{
			GameOptions.SelectOptionByHint(this.m_buttonsLarge[index].m_hint);
		}
		this.m_PopupManager.SetPopup(EPopups.NONE);
	}

	/// <summary>
	/// Shows the USA display when the local player is the US and the USSR display otherwise, then
	/// builds a face-up temporary card for the given ID and titles the panel with its name.
	/// </summary>
	private void SetUpCard(int cardID)
	{
		TwilightStruggle twilightStruggle = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
		bool isUSA = twilightStruggle.m_GameWorld.GetSuperpowerFromPlayerID(twilightStruggle.GetLocalPlayerIndex()) == EPlayer.US;
		if (this.m_USSR_Display != null)
		{
			this.m_USSR_Display.SetActive(!isUSA);
		}
		if (this.m_USA_Display != null)
		{
			this.m_USA_Display.SetActive(isUSA);
		}
		TwilightCardManager cardManager = twilightStruggle.gameObject.GetComponent<TwilightCardManager>();
		this.m_playedCard = cardManager.CreateTemporaryCard((int)CardDefinitions.ECardOffset.CARD_DEFINE_ECARD_OFFSET + cardID);
		TwilightCard card = this.m_playedCard.GetComponent<TwilightCard>();
		card.MakeFacedown(false);
		if (this.m_cardLocator != null)
		{
			this.m_cardLocator.PlaceAnimateObject(this.m_playedCard.GetComponent<AnimateObject>(), true, false, false);
		}
		this.m_playedCard.SetActive(true);
		// The name is upper-cased and stripped of asterisks, and a space is inserted after every
		// character. At step i the insert position 2i+1 falls just after the i-th original letter,
		// so "NATO" becomes "N A T O " with a trailing space.
		string text = TwilightCardDefinitions.GetCardName(card.DefinitionIndex).ToUpper();
		string space = " ";
		text = text.Replace("*", string.Empty);
		int length = text.Length;
		int i = 0;
		while (i < length)
		{
			text = text.Insert(2 * i + 1, space);
			i++;
		}
		this.m_titleText.text = text;
	}

	/// <summary>
	/// Fills the large buttons in list order with the options whose hint is 41120, storing each
	/// option's position so a press selects by index. If there are more such options than buttons,
	/// the extra options are not shown. Unused large buttons and all small buttons are hidden.
	/// </summary>
	private void SetChooseEffectInterface()
	{
		this.m_diceRollGroup.SetActive(false);
		int buttonIndex = 0;
		for (int i = 0; i < GameOptions.m_OptionCount; i++)
		{
			ushort selectionHint = GameOptions.m_GameOption[i].selectionHint;
			if (selectionHint == 41120)
			{
				if (buttonIndex >= this.m_buttonsLarge.Length)
				{
					break;
				}
				string optionText = GameOptions.m_GameOption[i].optionText;
				this.m_buttonsLarge[buttonIndex].m_base.SetActive(true);
				this.m_buttonsLarge[buttonIndex].m_text.text = optionText;
				this.m_buttonsLarge[buttonIndex].m_hintIndex = i;
				this.m_buttonsLarge[buttonIndex++].m_bUseIndex = true;
			}
		}
		while (buttonIndex < this.m_buttonsLarge.Length)
		{
			this.m_buttonsLarge[buttonIndex].m_base.SetActive(false);
			buttonIndex++;
		}
		for (int j = 0; j < this.m_buttons.Length; j++)
		{
			this.m_buttons[j].m_base.SetActive(false);
		}
		this.m_scrollbar.SetActive(false);
	}

	/// <summary>
	/// Puts the yes choice on large button 0 and the no choice on button 1, both selecting by hint,
	/// and hides every other button.
	/// </summary>
	private void SetTwoButtonInterface(ushort yesHint, string yesString, ushort noHint, string noString)
	{
		this.m_diceRollGroup.SetActive(false);
		int buttonIndex = 0;
		this.m_buttonsLarge[buttonIndex].m_base.SetActive(true);
		this.m_buttonsLarge[buttonIndex].m_text.text = yesString;
		this.m_buttonsLarge[buttonIndex].m_hint = yesHint;
		this.m_buttonsLarge[buttonIndex++].m_bUseIndex = false;
		this.m_buttonsLarge[buttonIndex].m_base.SetActive(true);
		this.m_buttonsLarge[buttonIndex].m_text.text = noString;
		this.m_buttonsLarge[buttonIndex].m_hint = noHint;
		this.m_buttonsLarge[buttonIndex++].m_bUseIndex = false;
		while (buttonIndex < this.m_buttonsLarge.Length)
		{
			this.m_buttonsLarge[buttonIndex].m_base.SetActive(false);
			buttonIndex++;
		}
		for (int i = 0; i < this.m_buttons.Length; i++)
		{
			this.m_buttons[i].m_base.SetActive(false);
		}
		this.m_scrollbar.SetActive(false);
	}

	/// <summary>
	/// Works like SetChooseEffectInterface, but keeps only options with hint 41130 whose selection
	/// ID belongs to this card in play, and stops scanning as soon as the large buttons are full.
	/// </summary>
	private void SetUseAbilityInterface(TwilightCardInPlay cardInPlay)
	{
		this.m_diceRollGroup.SetActive(false);
		int buttonIndex = 0;
		for (int i = 0; i < GameOptions.m_OptionCount; i++)
		{
			if (buttonIndex >= this.m_buttonsLarge.Length)
			{
				break;
			}
			ushort selectionID = GameOptions.m_GameOption[i].selectionID;
			ushort selectionHint = GameOptions.m_GameOption[i].selectionHint;
			if (selectionHint == 41130 && cardInPlay.IsAbilityInstance(selectionID))
			{
				string optionText = GameOptions.m_GameOption[i].optionText;
				this.m_buttonsLarge[buttonIndex].m_base.SetActive(true);
				this.m_buttonsLarge[buttonIndex].m_text.text = optionText;
				this.m_buttonsLarge[buttonIndex].m_hintIndex = i;
				this.m_buttonsLarge[buttonIndex++].m_bUseIndex = true;
			}
		}
		while (buttonIndex < this.m_buttonsLarge.Length)
		{
			this.m_buttonsLarge[buttonIndex].m_base.SetActive(false);
			buttonIndex++;
		}
		for (int j = 0; j < this.m_buttons.Length; j++)
		{
			this.m_buttons[j].m_base.SetActive(false);
		}
		this.m_scrollbar.SetActive(false);
	}

	/// <summary>
	/// Destroys the temporary card at once rather than at the end of the frame, and clears the
	/// reference so a second call does nothing.
	/// </summary>
	public void ReturnCard(bool bPlaceInResolve)
	{
		if (this.m_playedCard != null)
		{
			UnityEngine.Object.DestroyImmediate(this.m_playedCard);
		}
		this.m_playedCard = null;
	}

	/// <summary>
	/// One option button as set in the inspector; m_bUseIndex picks whether a press sends
	/// m_hintIndex or m_hint.
	/// </summary>
	[Serializable]
	public struct YesNoButton
	{
		public GameObject m_base;

		public Text m_text;

		public ushort m_hint;

		public int m_hintIndex;

		public bool m_bUseIndex;
	}
}
