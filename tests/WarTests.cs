/*
 * Tests the war popup for a war in the country Pakistan. Each test stores a war state with a
 * success target of 4 and a modifier built from the opponent control, adjacent control and civil
 * war adjustments. Show opens the popup and calls UpdateDisplay: a die result of 0 gives the
 * preview with failure and success dice and chances, while a nonzero die gives the result view
 * with Check. Roll and Cancel send offered options to TwilightLib, and Check moves the victory
 * point marker.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WarTests
{
    const int Pakistan = 33;

    /// <summary>
    /// The modifier the popup shows is the sum of the three adjustments. By default it is -1 + 2 +
    /// 0 = +1, so a die of 3 reaches the target of 4 and a die of 2 does not. The state is stored
    /// under both the player and the country.
    /// </summary>
    static ActionPopup_War Show(TestScene scene, int player, int die, int opponentControl = -1, int civilWar = 0)
    {
        TwilightLib.Put(new GameData.PlayerWarCountryState
        {
            war_player_index = player, war_source_card_id = 124, war_country_id = 34, war_country_before_influence_ussr = 2, war_country_before_influence_usa = 1,
            war_country_after_influence_usa = 3, war_die_adjust_opponent_control = opponentControl, war_die_adjust_adjacent_control = 2, war_die_adjust_chinese_civil_war = civilWar,
            war_adjacent_control_count = 2, war_adjacent_control = new int[] { 32, 0, 0, 0, 0, 0 }, war_success_roll_target = 4, war_die_result = die, war_military_ops_gain = 2, war_victory_point_gain = 2
        }, player, Pakistan);
        TwilightLib.Put(3, player);
        ActionPopup_War popup = scene.Open<ActionPopup_War>(EPopups.WAR);
        popup.UpdateDisplay(player, Pakistan, scene.Game);
        return popup;
    }

    /// <summary>
    /// Reads the first four adjacent country flags as sprite names, with "-" for a hidden flag.
    /// </summary>
    static string Flags(ActionPopup_War popup) => string.Join(",", popup.m_AdjacentCountryLocators.Take(4).Select(f => f.flagImage.gameObject.activeSelf ? f.flagImage.sprite.name : "-"));

    /// <summary>
    /// Turns each die locator's active state into "1" or "0", in locator order.
    /// </summary>
    static string Dice(GameObject[] locators) => string.Concat(locators.Select(d => d.activeSelf ? "1" : "0"));

    [Fact]
    public void War()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            // The Pakistan option uses country id 33 as its selection id, and Roll later selects
            // it by that id.
            scene.Offer((Pakistan, 0, "Pakistan"), (0, 40961, "Cancel"));
            ActionPopup_War popup = Show(scene, TestScene.USA, 0);
            popup.OnActionButtonCancel();
            Assert.Equal((0, 40961, 0u), TwilightLib.SelectedOptions.Single());
            Assert.False(popup.gameObject.activeSelf);

            Show(scene, TestScene.USA, 0);
            Assert.Equal("W A R   I N   P A K I S T A N ", popup.m_titleText.text);
            Assert.Equal("India,Afghanistan,-,-", Flags(popup));
            Assert.Equal(("+1", "4", "2", "02"), (popup.m_modifierText.text, popup.m_rollTargetText.text, popup.m_Preview_MilOpsText.text, popup.m_Preview_VP_Text_USA.text));
            // With +1, faces 1 and 2 fail and the rest succeed. So the first two failure locators
            // are lit, and every success locator after the first two is lit; the expected strings
            // are padded to Scene.k_ArraySize.
            Assert.Equal(("11".PadRight(Scene.k_ArraySize, '0'), "00".PadRight(Scene.k_ArraySize, '1')), (Dice(popup.m_FailureDiceLocators), Dice(popup.m_SuccessDiceLocators)));
            // Chances are truncated: 2 of 6 faces is 33% and 4 of 6 is 66%, not 67%.
            Assert.Equal(("33%", "66%"), (popup.m_FailureChanceText.text, popup.m_SuccessChanceText.text));
            Assert.True(scene.Shown(popup, "m_ActionButton_Roll") && !scene.Shown(popup, "m_ActionButton_DefconWarning"));
            Assert.True(scene.Played(SoundEffects.WarCard));

            popup.OnActionButtonRoll();
            Assert.Equal(Pakistan, TwilightLib.SelectedOptions.Last().selectionID);

            // A die of 3 plus 1 meets the target of 4. The die sprite index is zero-based, so it
            // shows m_dieDisplaySprites2 in the USA colour.
            Show(scene, TestScene.USA, 3);
            Assert.Equal("SUCCESS!", popup.m_dieDisplayMessageText.text);
            UnityEngine.UI.Image die = popup.m_dieDisplayNeutral.GetComponent<UnityEngine.UI.Image>();
            Assert.Equal(("m_dieDisplaySprites2", popup.m_dieDisplayColorUSA), (die.sprite.name, die.color));
            // The result texts show influence 2, military ops 2 and VP padded to two digits, the
            // same values as the preview.
            Assert.Equal(("2", "2", "02"), (scene.Text(popup, "m_ResultInfluenceText"), scene.Text(popup, "m_ResultMilOpsText"), scene.Text(popup, "m_Result_VP_Text_USA")));
            Assert.True(scene.Shown(popup, "m_ActionButton_Check") && scene.Played(SoundEffects.WarSuccess));

            popup.OnActionButtonCheck();
            MarkerVictoryPoints marker = scene.Game.m_VictoryPointsMarker;
            Assert.Equal(("2", true), (marker.m_text.text, marker.m_USA.activeSelf));
        }
    }

    /// <summary>
    /// A USSR die of 3 succeeds, shows influence 1 and moves 2 VP onto the USSR side. A USA die of
    /// 2 plus 1 falls short of 4, leaves the marker text empty and plays the failure sound. The USA
    /// VP display stays hidden in both cases, and the war card sound plays only in the USSR case.
    /// </summary>
    [Theory]
    [InlineData(TestScene.USSR, 3, "SUCCESS!", "1", "2 USSR")]
    [InlineData(TestScene.USA, 2, "FAILURE...", "0", "")]
    public void WarResult_NeedsTheTargetAndAnimatesTheWinnersPoints(int player, int die, string message, string influence, string animated)
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            ActionPopup_War popup = Show(scene, player, die);
            popup.OnActionButtonCheck();

            Assert.Equal((message, influence), (popup.m_dieDisplayMessageText.text, scene.Text(popup, "m_ResultInfluenceText")));
            Assert.Equal((animated != "", false), (scene.Shown(popup, "m_Result_VP_Display_USSR"), scene.Shown(popup, "m_Result_VP_Display_USA")));
            MarkerVictoryPoints marker = scene.Game.m_VictoryPointsMarker;
            Assert.Equal(animated, marker.m_text.text + (marker.m_USSR.activeSelf && !marker.m_USA.activeSelf ? " USSR" : ""));
            Assert.True(scene.Played(animated == "" ? SoundEffects.WarFailure : SoundEffects.WarSuccess));
            Assert.Equal(player == TestScene.USSR, scene.Played(SoundEffects.WarCard));
        }
    }

    [Fact]
    public void WarInCivilWar_ShowsChinaBeforeAdjacentFlags()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            // With opponent control 0, adjacent +2 and civil war -3, the modifier is -1, and China
            // takes the first flag slot ahead of Afghanistan.
            ActionPopup_War popup = Show(scene, TestScene.USA, 0, 0, -3);

            Assert.Equal(("China,Afghanistan,-,-", "-1"), (Flags(popup), popup.m_modifierText.text));
            // target 4 with -1 needs a 5 or 6
            Assert.Equal(("1111".PadRight(Scene.k_ArraySize, '0'), "66%", "33%"), (Dice(popup.m_FailureDiceLocators), popup.m_FailureChanceText.text, popup.m_SuccessChanceText.text));
        }
    }

    [Fact]
    public void WarPreview_TargetPastTheLastFailureDieShowsThemAll()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            ActionPopup_War popup = scene.Popup<ActionPopup_War>(EPopups.WAR);
            // Trimming both locator arrays to six makes the dice strings cover exactly the six
            // faces.
            popup.m_FailureDiceLocators = popup.m_FailureDiceLocators.Take(6).ToArray();
            popup.m_SuccessDiceLocators = popup.m_SuccessDiceLocators.Take(6).ToArray();
            // Opponent control -6 plus adjacent +2 gives a -4 modifier.
            Show(scene, TestScene.USA, 0, -6);

            // target 4 with -4 is 8, past the six faces
            Assert.Equal(("111111", "000000", "100%"), (Dice(popup.m_FailureDiceLocators), Dice(popup.m_SuccessDiceLocators), popup.m_FailureChanceText.text));
        }
    }

    /// <summary>
    /// With no war state stored, UpdateDisplay leaves the title empty and plays no sound in either
    /// case. Roll still submits the offered Pakistan option when a game was passed, and submits
    /// nothing with a null game.
    /// </summary>
    [Theory]
    [InlineData(false, 0)]
    [InlineData(true, 1)]
    public void WarWithoutGameOrState_LeavesTheDisplay(bool withGame, int selections)
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            scene.Offer((Pakistan, 0, "Pakistan"));
            ActionPopup_War popup = scene.Open<ActionPopup_War>(EPopups.WAR);
            popup.UpdateDisplay(TestScene.USA, Pakistan, withGame ? scene.Game : null);

            Assert.Equal(string.Empty, popup.m_titleText.text);
            Assert.False(scene.Played(SoundEffects.WarCard));
            popup.OnActionButtonRoll();
            Assert.Equal(selections, TwilightLib.SelectedOptions.Count);
        }
    }
}
