/*
 * Tests the realignment popup. Show stores a realignment state for the USA in Iran and a pending
 * DEFCON value, then opens the popup and calls UpdateDisplay. The tests check the title, the die
 * modifiers, the adjacent-country flags, the affecting card, the outcome probability table, the
 * die results, the visible buttons and sounds, and the options sent to TwilightLib on Roll or
 * Cancel. Buttons and Outcome turn the visible parts into strings so they can be compared.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RealignmentTests
{
    /// <summary>
    /// Iran's country ID is used both as the state key and as the selection ID that Roll sends.
    /// </summary>
    const int Iran = 29;

    /// <summary>
    /// Dice of 0 mean no roll yet, so the popup previews outcomes and offers Roll. Nonzero dice
    /// show a result instead. The adjacent lists give the USA Israel and the USSR Iraq, and the
    /// single die adjustment gives the USA +1.
    /// </summary>
    static ActionPopup_Realignment Show(TestScene scene, int usaDie, int ussrDie, int ussrInfluence = 2, int usaInfluence = 1, int pendingDefcon = 3)
    {
        TwilightLib.Put(new GameData.PlayerRealignmentCountryState
        {
            realign_player_index = TestScene.USA, realign_country_before_influence_ussr = ussrInfluence, realign_country_before_influence_usa = usaInfluence,
            realign_adjacent_control_ussr = new int[] { 0, 28, 0, 0, 0, 0 }, realign_adjacent_control_usa = new int[] { 24, 0, 0, 0, 0, 0 },
            realign_die_roll_adjust_usa = 1, realign_die_roll_adjust_count = 1,
            // card instance 183 held by player 2
            realign_die_roll_adjust_id = new int[] { (TestScene.USA << 16) | 183, 0, 0, 0, 0, 0, 0, 0 },
            realign_die_result_usa = usaDie, realign_die_result_ussr = ussrDie
        }, TestScene.USA, Iran);
        // Stores the pending DEFCON value; the tutorial test sets it to 1.
        TwilightLib.Put(pendingDefcon, TestScene.USA);
        ActionPopup_Realignment popup = scene.Open<ActionPopup_Realignment>(EPopups.REALIGNMENT);
        popup.UpdateDisplay(TestScene.USA, Iran, scene.Game);
        return popup;
    }

    /// <summary>
    /// Lists the visible action buttons in a fixed order, separated by spaces.
    /// </summary>
    static string Buttons(TestScene scene, Component popup) => string.Join(" ", new[] { "Cancel", "Check", "Roll", "DefconWarning" }.Where(b => scene.Shown(popup, "m_ActionButton_" + b)));

    /// <summary>
    /// Formats one probability row as its percent text, the side that loses influence and the
    /// amount, or "hidden" when the row is off.
    /// </summary>
    static string Outcome(ActionPopup_Realignment.ProbabilityResult row)
    {
        GenericInfluence shown = row.influenceDisplay;
        string side = shown.m_USA.activeSelf ? " USA " : shown.m_USSR.activeSelf ? " USSR " : " ";
        return row.group.activeSelf ? row.text.text + side + shown.m_amountText.text : "hidden";
    }

    [Fact]
    public void Realignment()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            scene.Offer((Iran, 0, "Iran"), (0, 40961, "Cancel"));
            ActionPopup_Realignment popup = Show(scene, 0, 0);
            popup.OnActionButtonCancel();
            // Cancel sends option 0 with selection 40961 and closes the popup.
            Assert.Equal((0, 40961, 0u), TwilightLib.SelectedOptions.Single());
            Assert.False(popup.gameObject.activeSelf);

            Show(scene, 0, 0);
            Assert.Equal("R E A L I G N M E N T  I N  I R A N ", popup.m_titleText.text);
            Assert.Equal(("+1", "+0"), (popup.m_leftText.text, popup.m_rightText.text));
            // Only one USA flag is active. The tooltip repeats the flag's sprite name, and the
            // second USSR flag is Iraq.
            Assert.Equal(("Israel", "Israel", false, "Iraq"), (popup.m_USAflags[0].flagImage.sprite.name, popup.m_USAflags[0].tooltip.m_tooltipText, popup.m_USAflags[1].flagImage.gameObject.activeSelf, popup.m_USSRflags[1].flagImage.sprite.name));
            // Card instance 183 is held by player 2, the USA, and gets background 1.
            Assert.Equal("m_CardIconBackgrounds1", scene.Part(popup, "m_affectingCardLocators0/Card_183").GetComponent<TwilightCard>().m_IconBackground.name);
            // USA +1 against USSR 2 and USA 1 influence: 15, 10, 6 and 5 of 36 die pairs
            Assert.Equal(new[] { "41.7% USSR -2", "27.8% USA -1", "16.7% USSR -1", "13.9% 0", "hidden" }, popup.m_rolls.Take(5).Select(Outcome));
            Assert.Equal("Cancel Roll", Buttons(scene, popup));
            Assert.True(scene.Played(SoundEffects.Realignment));

            popup.OnActionButtonRoll();
            Assert.Equal(Iran, TwilightLib.SelectedOptions.Last().selectionID);

            // USA 4 + 1 against USSR 3 is a gap of 2, so the USSR loses 2 and Iran ends at 0 USSR
            // and 1 USA. Die sprite index is the die value minus one. Once dice are shown, only
            // Check remains.
            Show(scene, 4, 3);
            Assert.Equal("USSR LOSES 2", popup.m_dieMessage.text);
            Assert.Equal(("m_dieSprites3", "m_dieSprites2", false), (popup.m_blueDie.GetComponent<Image>().sprite.name, popup.m_redDie.GetComponent<Image>().sprite.name, popup.m_centerDie.activeSelf));
            Country after = scene.Part(popup, "m_rightCountryLocator/Country_Iran").GetComponent<Country>();
            Assert.Equal((0, 1), (after.m_InfluenceUSSR, after.m_InfluenceUSA));
            Assert.Equal("Check", Buttons(scene, popup));
            Assert.True(scene.Played(SoundEffects.DieRollSuccess));
        }
    }

    /// <summary>
    /// With the +1 USA modifier: 1 against 5 would cost the USA 3 but is capped at its 1 influence.
    /// 6 against 1 is capped at the USSR's 2. 2 + 1 against 3 changes nothing. Showing a result
    /// plays the die sound instead of the realignment sound.
    /// </summary>
    [Theory]
    [InlineData(1, 5, "USA LOSES 1", SoundEffects.DieRollFailure)]
    [InlineData(6, 1, "USSR LOSES 2", SoundEffects.DieRollSuccess)]
    [InlineData(2, 3, "NO CHANGE", SoundEffects.DieRollFailure)]
    public void RealignmentResult_CapsTheLossAtTheLosersInfluence(int usaDie, int ussrDie, string message, SoundEffects sound)
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            Assert.Equal(message, Show(scene, usaDie, ussrDie).m_dieMessage.text);
            Assert.True(scene.Played(sound));
            Assert.False(scene.Played(SoundEffects.Realignment));
        }
    }

    [Fact]
    public void RealignmentPreview_MergesNoChangeOutcomesOfBothSides()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            // With no influence on either side, every outcome merges into a single 100.0%
            // no-change row.
            Assert.Equal(new[] { "100.0% 0", "hidden" }, Show(scene, 0, 0, 0, 0).m_rolls.Take(2).Select(Outcome));
        }
    }

    [Theory]
    [InlineData(16u, "Roll DefconWarning")]
    [InlineData(128u, "Cancel")]
    [InlineData(128u | 2048u, "Cancel Roll")]
    public void RealignmentTutorialFlags_HideAndForceButtons(uint flags, string buttons)
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            // With pending DEFCON 1: flag 16 leaves Roll and the warning but drops Cancel, 128
            // alone leaves only Cancel, and adding 2048 brings Roll back.
            ActionPopup_Realignment popup = Show(scene, 0, 0, pendingDefcon: 1);
            popup.HandleTutorialFlags(flags);

            Assert.Equal(buttons, Buttons(scene, popup));
        }
    }

    [Theory]
    [InlineData(-1, 0)]
    [InlineData(TestScene.USA, 1)]
    public void RealignmentWithoutState_LeavesTheDisplay(int player, int selections)
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            scene.Offer((Iran, 0, "Iran"));
            ActionPopup_Realignment popup = scene.Open<ActionPopup_Realignment>(EPopups.REALIGNMENT);
            // No realignment state was stored, so nothing is drawn and no sound plays. Roll still
            // sends the offered Iran option for the USA player, but nothing for player -1.
            popup.UpdateDisplay(player, Iran, scene.Game);

            Assert.Equal(string.Empty, popup.m_titleText.text);
            Assert.Null(scene.Part(popup, "m_centerCountryLocator/Country_Iran"));
            Assert.False(scene.Played(SoundEffects.Realignment));
            popup.OnActionButtonRoll();
            Assert.Equal(selections, TwilightLib.SelectedOptions.Count);
        }
    }
}
