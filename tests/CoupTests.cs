/*
 * Drives the coup popup in a scene whose local player is US. Show stores a PlayerCoupCountryState
 * through TwilightLib.Put under the player and Iran, opens the popup and calls UpdateDisplay,
 * which reads that state back. Tests then check the title, center and DEFCON text, the roll rows,
 * the Iran copies placed under named locators, die images, sounds, visible buttons and the options
 * the buttons select. Offered options are set with scene.Offer before Show, and calling Show again
 * re-reads a newly stored state into the open popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoupTests
{
    const int Iran = 29;
    const int USA = TestScene.USA;

    /// <summary>
    /// Builds a fixed coup state in which only the acting player and die vary: 3 ops, stability 2,
    /// USSR 2 and USA 1 influence before the coup, target 4, DEFCON 3 degrading by 1. The adjust
    /// array has 8 zero entries.
    /// </summary>
    static GameData.PlayerCoupCountryState State(int player, int die)
    {
        return new GameData.PlayerCoupCountryState
        {
            coup_player_index = player, coup_phasing_player = player, coup_source_card_id = 126,
            coup_operations_points = 3, coup_operations_adjust_id = new int[8], coup_country_stability = 2,
            coup_country_before_influence_ussr = 2, coup_country_before_influence_usa = 1, coup_stability_target = 4,
            coup_gain_military_ops = 3, coup_die_result = die, coup_current_defcon = 3, coup_degrade_defcon = 1
        };
    }

    /// <summary>
    /// The state must be stored before UpdateDisplay, which reads it by player and country; the
    /// roll argument is passed separately from coup_die_result.
    /// </summary>
    static ActionPopup_Coup Show(TestScene scene, GameData.PlayerCoupCountryState state, int roll)
    {
        TwilightLib.Put(state, state.coup_player_index, Iran);
        ActionPopup_Coup popup = scene.Open<ActionPopup_Coup>(EPopups.COUP);
        popup.UpdateDisplay(state.coup_player_index, Iran, roll);
        return popup;
    }

    /// <summary>
    /// Finds a popup child by absolute scene path; GameObject.Find returns null when nothing
    /// matches, which the no-player test relies on.
    /// </summary>
    static GameObject Part(string field)
    {
        return GameObject.Find("/PopupManager/ActionPopup_Coup/" + field);
    }

    /// <summary>
    /// Country component of the Iran copy placed under the named locator.
    /// </summary>
    static Country After(string locator)
    {
        return Part(locator + "/Country_Iran").GetComponent<Country>();
    }

    [Fact]
    public void Coup()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            TwilightLib.Put(3, USA);
            scene.Offer((Iran, 0, "Iran"));
            ActionPopup_Coup popup = Show(scene, State(USA, 0), 0);
            Assert.Equal("M I L I T A R Y  C O U P  I N  I R A N ", popup.m_titleText.text);
            Assert.Equal("4", popup.m_centerText.text);
            // DEFCON 3 with degrade 1 gives the text "will degrade to 2!".
            Assert.Equal("DEFCON Status\nwill degrade to 2!", popup.m_defconText.text);
            Assert.Equal("2", popup.m_rolls[0].m_amountText.text);
            Assert.False(popup.m_rolls[0].m_Control.activeSelf);
            Assert.Equal("4", popup.m_rolls[5].m_amountText.text);
            Assert.False(popup.m_rolls[5].m_USSR.activeSelf);
            // The center copy shows the USA influence from before the coup, 1.
            Assert.Equal(1, After("m_centerCountryLocator").m_InfluenceUSA);
            Assert.True(scene.Played(SoundEffects.Coup));

            // Roll selects the offered Iran option and closes the popup.
            popup.OnActionButtonRoll();
            Assert.Equal(Iran, TwilightLib.SelectedOptions[0].selectionID);
            Assert.False(popup.gameObject.activeSelf);

            // Re-showing with die 4 switches to the result view: SUCCESS, with USA influence on
            // the result copy raised from 1 to 2.
            Show(scene, State(USA, 4), 4);
            Assert.Equal("SUCCESS!", scene.Text(popup, "m_DisplayResultMessageText"));
            Assert.Equal(2, After("m_DisplayResultCountryLocator").m_InfluenceUSA);

            // A further UpdateDisplay still leaves exactly one card under the card locator, so
            // repeated updates do not add cards.
            popup.UpdateDisplay(USA, Iran, 4);
            Assert.Single(popup.m_cardLocator.GetComponentsInChildren<TwilightCard>());
        }
    }

    [Theory]
    [InlineData(USA, 1, "FAILURE...", 2, 1, SoundEffects.COUP_FAIL)]
    [InlineData(USA, 2, "SUCCESS!", 1, 1, SoundEffects.COUP_SUCCESS)]
    [InlineData(TestScene.USSR, 6, "SUCCESS!", 6, 0, SoundEffects.COUP_SUCCESS)]
    public void ResultSucceedsOnlyAboveTargetAndMovesInfluence(int player, int die, string message, int ussr, int usa, SoundEffects sound)
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            ActionPopup_Coup popup = Show(scene, State(player, die), die);
            Assert.Equal(message, scene.Text(popup, "m_DisplayResultMessageText"));
            Assert.Equal(ussr, After("m_DisplayResultCountryLocator").m_InfluenceUSSR);
            Assert.Equal(usa, After("m_DisplayResultCountryLocator").m_InfluenceUSA);
            Image die1 = Part("m_DisplayResultDie").GetComponent<Image>();
            Assert.Same(popup.m_dieSprites[die - 1], die1.sprite);
            Assert.Equal(player == USA ? popup.m_colorBlue : popup.m_colorRed, die1.color);
            Assert.True(scene.Played(sound));
        }
    }

    [Fact]
    public void RerollShowsBothDice()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            GameData.PlayerCoupCountryState state = State(USA, 5);
            // A nonzero reroll flag hides the single result view and shows both dice: the original
            // as FAILURE and the final die 5 (sprite index 4) as SUCCESS, with USA influence 3.
            state.coup_die_reroll = 1;
            ActionPopup_Coup popup = Show(scene, state, 5);
            Assert.False(Part("m_DisplayResult").activeSelf);
            Assert.Equal("FAILURE...", scene.Text(popup, "m_DisplayRerollOriginalMessageText"));
            Assert.Equal("SUCCESS!", scene.Text(popup, "m_DisplayRerollFinalMessageText"));
            Assert.Same(popup.m_dieSprites[4], Part("m_DisplayRerollFinalDie").GetComponent<Image>().sprite);
            Assert.Equal(3, After("m_DisplayRerollCountryLocator").m_InfluenceUSA);
            Assert.True(scene.Played(SoundEffects.COUP_SUCCESS));
        }
    }

    [Theory]
    [InlineData(1, 3, 1, 3, USA, "WARNING!\nCuban Missile Crisis!\nUS will Lose the Game!\n", true)]
    [InlineData(0, 3, 2, 5, TestScene.USSR, "DEFCON Status\nwill degrade to 1!\nUSSR will Lose the Game!\n", true)]
    [InlineData(0, 4, 1, 2, USA, "DEFCON Status\nwill degrade to 3!", true)]
    [InlineData(0, 4, 0, 2, USA, "DEFCON Status\nwill remain at 4", false)]
    public void DefconTextAndWarning(int cuba, int defcon, int degrade, int pending, int phasing, string text, bool warning)
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            TwilightLib.Put(pending, USA);
            GameData.PlayerCoupCountryState state = State(USA, 0);
            state.coup_cuban_missile_crisis = cuba;
            state.coup_current_defcon = defcon;
            state.coup_degrade_defcon = degrade;
            state.coup_phasing_player = phasing;
            ActionPopup_Coup popup = Show(scene, state, 0);
            Assert.Equal(text, popup.m_defconText.text);
            Color red = new Color32(248, 0, 34, 255);
            Assert.Equal(degrade + cuba > 0 ? red : new Color32(240, 240, 240, 255), popup.m_defconText.color);
            Assert.Equal(warning, Part("m_ActionButton_DefconWarning").activeSelf);
        }
    }

    [Fact]
    public void ButtonsSelectTheirOptions()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            scene.Offer((0, EDefine.HINT_CMN_CANCEL_COUP, "Cancel"), (Iran, 0, "Iran"));
            ActionPopup_Coup popup = Show(scene, State(USA, 0), 0);
            // Cancel selects the option carrying the cancel-coup hint and closes the popup.
            popup.OnActionButtonCancel();
            Assert.Equal(EDefine.HINT_CMN_CANCEL_COUP, TwilightLib.SelectedOptions[0].selectionHint);
            Assert.False(popup.gameObject.activeSelf);

            scene.Offer((0, EDefine.HINT_TS_COUP_REROLL, "Reroll"), (0, EDefine.HINT_TS_COUP_COMMIT, "Accept"));
            // With reroll and commit offered, the roll button selects the reroll hint, and the
            // next Show shows Accept instead of Check.
            Show(scene, State(USA, 1), 1).OnActionButtonRoll();
            Assert.Equal(EDefine.HINT_TS_COUP_REROLL, TwilightLib.SelectedOptions[1].selectionHint);
            Show(scene, State(USA, 1), 1);
            Assert.True(Part("m_ActionButton_AcceptCoup").activeSelf);
            Assert.False(Part("m_ActionButton_Check").activeSelf);
            // Commit records the commit hint, counts one commit and turns on the waiting message.
            popup.OnActionButtonCommit();
            Assert.Equal(EDefine.HINT_TS_COUP_COMMIT, TwilightLib.SelectedOptions[2].selectionHint);
            Assert.Equal(1, TwilightLib.CommitCount);
            Assert.True(GameOptions.m_bShowWaitingMessage);

            // With no options offered, Check is shown; pressing it records nothing new (the count
            // stays 3) and closes the popup.
            scene.Offer();
            Show(scene, State(USA, 1), 1);
            Assert.True(Part("m_ActionButton_Check").activeSelf);
            popup.OnActionButtonCheck();
            Assert.Equal(3, TwilightLib.SelectedOptions.Count);
            Assert.False(popup.gameObject.activeSelf);
        }
    }

    [Theory]
    [InlineData(0, 16u | 128u, false, false, false, false)]
    [InlineData(0, 128u | 2048u, true, true, false, false)]
    [InlineData(4, 32u, false, false, false, false)]
    [InlineData(4, 32u | 512u, false, false, false, true)]
    public void TutorialFlagsHideAndShowButtons(int roll, uint flags, bool cancel, bool rollButton, bool warning, bool check)
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            TwilightLib.Put(1, USA);
            Show(scene, State(USA, roll), roll).HandleTutorialFlags(flags);
            Assert.Equal(cancel, Part("m_ActionButton_Cancel").activeSelf);
            Assert.Equal(rollButton, Part("m_ActionButton_Roll").activeSelf);
            Assert.Equal(warning, Part("m_ActionButton_DefconWarning").activeSelf);
            Assert.Equal(check, Part("m_ActionButton_Check").activeSelf);
        }
    }

    [Fact]
    public void NoPlayerReadsNothingButStillOffersRoll()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            scene.Offer((Iran, 0, "Iran"));
            ActionPopup_Coup popup = scene.Open<ActionPopup_Coup>(EPopups.COUP);
            popup.UpdateDisplay(-1, Iran, 0);
            Assert.Equal("", popup.m_titleText.text);
            Assert.False(scene.Played(SoundEffects.Coup));
            Assert.Null(Part("m_centerCountryLocator/Country_Iran"));
            Assert.False(Part("m_ActionButton_Check").activeSelf);
            popup.OnActionButtonRoll();
            Assert.Equal(Iran, Assert.Single(TwilightLib.SelectedOptions).selectionID);
        }
    }
}
