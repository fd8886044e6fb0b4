/*
 * Checks the yes/no popup in its three modes: a card decision from UpdateDisplayDecision, an
 * ability choice from UpdateDisplayUseAbility and a dice result from UpdateDisplayResult.
 * Decisions relabel the large buttons or fill the small region buttons for each card, and pressing
 * a button sends one of the offered options to TwilightLib. Results add each side's roll and
 * modifier, then show the winner, the totals and the die sprites. Closing goes through the
 * animator's IsOpen flag, and the object becomes inactive only after frames are stepped.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class YesNoTests
{
    /// <summary>
    /// Opens the popup before filling it, so the tests see the display for the given card id.
    /// </summary>
    static ActionPopup_YesNo OpenDecision(TestScene scene, int card)
    {
        ActionPopup_YesNo popup = scene.Open<ActionPopup_YesNo>(EPopups.YES_NO);
        popup.UpdateDisplayDecision(card);
        return popup;
    }

    [Fact]
    public void CardDecisions()
    {
        using (TestScene scene = new TestScene())
        {
            // Both offered options share selection id 120, so pressing a button must pick an
            // option by position, not by id.
            scene.Offer((120, 41200, "Yes"), (120, 41201, "No"));
            ActionPopup_YesNo popup = OpenDecision(scene, 20);

            Assert.Equal("O L Y M P I C   G A M E S ", popup.m_titleText.text);
            Assert.Equal("OPTIONS", popup.m_rightText.text);
            Assert.Equal("Participate in Olympic Games?", popup.m_descText.text);
            // The large buttons carry the card's own labels, not the offered option texts "Yes"
            // and "No".
            Assert.Equal("Participate", popup.m_buttonsLarge[0].m_text.text);
            Assert.Equal("Boycott", popup.m_buttonsLarge[1].m_text.text);
            Assert.False(popup.m_buttonsLarge[2].m_base.activeSelf);
            Assert.False(popup.m_buttons[0].m_base.activeSelf);
            Assert.False(popup.m_diceRollGroup.activeSelf);
            Assert.True(popup.m_hideButton.activeSelf);
            // The default local side is USSR, so only the USSR display is shown.
            Assert.True(popup.m_USSR_Display.activeSelf);
            Assert.False(popup.m_USA_Display.activeSelf);
            Assert.True(scene.Played(SoundEffects.OpenTray));
            // Decision card 20 appears face up under the card locator as Card_120.
            TwilightCard card = scene.Part(popup, "m_cardLocator/Card_120").GetComponent<TwilightCard>();
            Assert.False(card.m_bFacedown);
            Assert.True(card.gameObject.activeSelf);

            // Large button 1 selects the second offered option, and the card object is removed at
            // once.
            popup.OnButtonPressedLarge(1);
            Assert.Equal(((ushort)120, (ushort)41201, 0u), TwilightLib.SelectedOptions[0]);
            Assert.Null(scene.Part(popup, "m_cardLocator/Card_120"));
            // After about ten 0.1 s frames the popup is still active, and two more frames make it
            // inactive, so the close finishes between 1.0 s and 1.2 s.
            scene.Step(1.0f);
            Assert.True(popup.gameObject.activeSelf);
            scene.Step(0.2f);
            Assert.False(popup.gameObject.activeSelf);
        }
    }

    [Fact]
    public void CardDecisions_WargamesForUsaPlayer()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            // Playing as USA, the same decision path shows only the USA display.
            ActionPopup_YesNo popup = OpenDecision(scene, 100);

            Assert.Equal("W A R G A M E S ", popup.m_titleText.text);
            Assert.Equal("Give your opponent 6 VP & end the game?", popup.m_descText.text);
            Assert.Equal("End the Game", popup.m_buttonsLarge[0].m_text.text);
            Assert.Equal("Keep Playing", popup.m_buttonsLarge[1].m_text.text);
            Assert.True(popup.m_USA_Display.activeSelf);
            Assert.False(popup.m_USSR_Display.activeSelf);
        }
    }

    [Fact]
    public void CardDecisions_ChernobylRegionsSelectByHint()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            // The options are offered in a different order, and with different ids, from the six
            // fixed region buttons.
            scene.Offer((1, 41092, "Africa"), (2, 41089, "Europe"), (3, 41094, "South America"));
            ActionPopup_YesNo popup = OpenDecision(scene, 94);

            Assert.Equal("Select a Region", popup.m_descText.text);
            // The region buttons follow a fixed order and are all shown, even those with no
            // offered option.
            string[] regions = { "Africa", "Asia", "Central America", "Europe", "Middle East", "South America" };
            for (int i = 0; i < regions.Length; i++)
            {
                Assert.Equal(regions[i], popup.m_buttons[i].m_text.text);
                Assert.True(popup.m_buttons[i].m_base.activeSelf);
            }
            Assert.False(popup.m_buttonsLarge[0].m_base.activeSelf);
            Assert.True(popup.m_scrollbar.activeSelf);

            // Button 3 is Europe. The selection is the offered option whose hint matches Europe
            // (id 2, hint 41089), even though it was offered second.
            popup.OnButtonPressed(3);
            Assert.Equal(((ushort)2, (ushort)41089, 0u), TwilightLib.SelectedOptions[0]);
            Assert.True(popup.m_animator.GetBool("InTrans"));
            Assert.False(popup.m_animator.GetBool("IsOpen"));
        }
    }

    [Theory]
    [InlineData(16)]
    [InlineData(53)]
    public void CardDecisions_ChooseEffectSelectsByIndex(int card)
    {
        using (TestScene scene = new TestScene())
        {
            // Only the two options with hint 41120 become large buttons, in the order offered. The
            // Cancel option has another hint and is skipped, so button 1 selects Add, with id 9.
            scene.Offer((7, 41120, "Remove"), (8, 40961, "Cancel"), (9, 41120, "Add"));
            ActionPopup_YesNo popup = OpenDecision(scene, card);

            Assert.Equal("Choose Effect:", popup.m_descText.text);
            Assert.Equal("Remove", popup.m_buttonsLarge[0].m_text.text);
            Assert.Equal("Add", popup.m_buttonsLarge[1].m_text.text);
            Assert.False(popup.m_buttonsLarge[2].m_base.activeSelf);
            Assert.False(popup.m_buttons[0].m_base.activeSelf);

            popup.OnButtonPressedLarge(1);
            Assert.Equal(((ushort)9, (ushort)41120, 0u), TwilightLib.SelectedOptions[0]);
        }
    }

    [Fact]
    public void CardDecisions_UseAbilityListsThisCardsAbilities()
    {
        using (TestScene scene = new TestScene())
        {
            TwilightCardInPlay inPlay = Scene.Create<TwilightCardInPlay>("InPlay");
            inPlay.m_SourceCard = scene.Game.GetComponent<TwilightCardManager>().CreateTemporaryCard(140).GetComponent<TwilightCard>();
            inPlay.m_AbilityInstanceIDs = new ushort[] { 7, 9 };
            // The in-play card lists ability ids 7 and 9. Only offered options with one of these
            // ids and hint 41130 become buttons, so "Other card" (id 8) and "Wrong hint" (hint
            // 41120) are left out.
            scene.Offer((7, 41130, "Cuba"), (8, 41130, "Other card"), (9, 41120, "Wrong hint"), (9, 41130, "Turkey"));
            ActionPopup_YesNo popup = scene.Open<ActionPopup_YesNo>(EPopups.YES_NO);
            popup.UpdateDisplayUseAbility(inPlay);

            Assert.Equal("C U B A N   M I S S I L E   C R I S I S ", popup.m_titleText.text);
            Assert.Equal("Use Ability:", popup.m_descText.text);
            Assert.Equal("Cuba", popup.m_buttonsLarge[0].m_text.text);
            Assert.Equal("Turkey", popup.m_buttonsLarge[1].m_text.text);
            Assert.False(popup.m_buttonsLarge[2].m_base.activeSelf);
            // The ability choice shows a cancel button instead of the hide button.
            Assert.True(popup.m_cancelButton.activeSelf);
            Assert.False(popup.m_hideButton.activeSelf);

            popup.OnButtonPressedLarge(1);
            Assert.Equal(((ushort)9, (ushort)41130, 0u), TwilightLib.SelectedOptions[0]);
        }
    }

    /// <summary>
    /// Each side's total is roll plus modifier. For example, 6 + 0 against 3 + 2 gives USSR 6 to 5,
    /// 4 + 1 against 3 + 2 ties at 5, and 2 - 1 against 3 + 0 gives USA 3 to 1. A tie uses wording
    /// specific to the card.
    /// </summary>
    [Theory]
    [InlineData(20, 6, 0, 3, 2, "USSR Wins!", "USSR Gains 2 VP")]
    [InlineData(20, 4, 1, 3, 2, "Tie", "Olympics end in a Draw")]
    [InlineData(20, 1, 0, 3, 0, "USA Wins!", "USA Gains 2 VP")]
    [InlineData(45, 5, 1, 4, 1, "USSR Wins!", "USSR Gains 2 VP")]
    [InlineData(45, 2, -1, 3, 0, "USA Wins!", "USA Gains 2 VP")]
    [InlineData(45, 4, 0, 3, 1, "Tie", "Summit ends without incident")]
    public void CardDecisions_ResultShowsDiceWinnerAndTotals(int card, int rollUSSR, int modUSSR, int rollUSA, int modUSA, string message, string desc)
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_YesNo popup = scene.Open<ActionPopup_YesNo>(EPopups.YES_NO);
            popup.UpdateDisplayResult(card, rollUSSR, modUSSR, rollUSA, modUSA);

            Assert.Equal("RESULT", popup.m_rightText.text);
            Assert.Equal(message, popup.m_dieMessage.text);
            Assert.Equal(desc, popup.m_descText.text);
            // USA sits on the left and USSR on the right. Non-negative modifiers get a "+" sign,
            // so 0 shows as "+0" and -1 as "-1".
            Assert.Equal((modUSA < 0 ? "" : "+") + modUSA, popup.m_leftDieModifier.text);
            Assert.Equal((modUSSR < 0 ? "" : "+") + modUSSR, popup.m_rightDieModifier.text);
            Assert.Equal((rollUSA + modUSA).ToString(), popup.m_leftDieFinal.text);
            Assert.Equal((rollUSSR + modUSSR).ToString(), popup.m_rightDieFinal.text);
            // Die sprites are zero-based, so a USSR roll of 6 shows m_dieSprites5 on the red die.
            Assert.Equal("m_dieSprites" + (rollUSA - 1), popup.m_blueDie.GetComponent<Image>().sprite.name);
            Assert.Equal("m_dieSprites" + (rollUSSR - 1), popup.m_redDie.GetComponent<Image>().sprite.name);
            Assert.True(popup.m_checkButton.activeSelf);
            Assert.False(popup.m_buttonsLarge[0].m_base.activeSelf);

            // Check starts closing the popup through the animator.
            popup.OnActionButtonCheck();
            Assert.False(popup.m_animator.GetBool("IsOpen"));
        }
    }

    [Fact]
    public void CardDecisions_CardWithNoDecisionKeepsTheButtons()
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_YesNo popup = OpenDecision(scene, 20);
            // Updating to card 1, which has no decision, changes the title but keeps the previous
            // card's description and buttons, and selects nothing.
            popup.UpdateDisplayDecision(1);

            Assert.Equal("A S I A   S C O R I N G ", popup.m_titleText.text);
            Assert.Equal("Participate in Olympic Games?", popup.m_descText.text);
            Assert.Equal("Participate", popup.m_buttonsLarge[0].m_text.text);
            Assert.True(popup.m_buttonsLarge[1].m_base.activeSelf);
            Assert.Empty(TwilightLib.SelectedOptions);
        }
    }
}
