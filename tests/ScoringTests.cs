/*
 * Tests the region scoring popup. Open stores a region score state with fixed control lists, plus
 * the card and victory points from its arguments, then opens the popup. Show scores region 0 with
 * card 2 for the USSR, with no card object. The tests check the country flags, the count and VP
 * text columns, the action buttons, the victory outcome, and what Commit, Check and Cancel do to
 * TwilightLib, the victory point marker, the hand and the follow-up popups.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScoringTests
{
    /// <summary>
    /// The state's second key is the card number only for region 0, and 0 otherwise. A USSR state
    /// of 2 shows as DOMINATION, the USA's 1 as PRESENCE, and 3 is tested as the Europe-control
    /// win.
    /// </summary>
    static ActionPopup_Scoring Open(TestScene scene, int region, int card, int usaVP, int ussrVP, int ussrState = 2)
    {
        TwilightLib.Put(new GameData.GameRegionScoreState
        {
            score_card_number = card, control_battleground_count_usa = 3, control_battleground_list_usa = new int[] { 8, 9, 18, 0, 0, 0, 0 },
            control_nonbattleground_count_usa = 2, control_nonbattleground_list_usa = new int[18],
            player_score_state_usa = 1, player_state_victory_points_usa = 3, region_victory_points_usa = usaVP,
            control_battleground_count_ussr = 2, control_battleground_list_ussr = new int[] { 10, 11, 0, 0, 0, 0, 0 },
            control_adjacent_to_enemy_count_ussr = 1, control_adjacent_to_enemy_list_ussr = new int[] { 5, 0, 0, 0, 0, 0 },
            player_score_state_ussr = ussrState, player_state_victory_points_ussr = 7, region_victory_points_ussr = ussrVP
        }, region, region == 0 ? card : 0);
        TwilightLib.Put(3, TestScene.USSR);
        return scene.Open<ActionPopup_Scoring>(EPopups.SCORING);
    }

    static ActionPopup_Scoring Show(TestScene scene, int usaVP, int ussrVP, int ussrState = 2)
    {
        ActionPopup_Scoring popup = Open(scene, 0, 2, usaVP, ussrVP, ussrState);
        popup.UpdateDisplay(TestScene.USSR, 2, null, scene.Game, false);
        return popup;
    }

    static string Buttons(TestScene scene, Component popup)
    {
        // Lists the visible action buttons in a fixed order, separated by spaces.
        return string.Join(" ", new[] { "Cancel", "Check", "Commit", "DefconWarning", "VictoryUSSR", "VictoryUSA" }.Where(b => scene.Shown(popup, "m_ActionButton_" + b)));
    }

    /// <summary>
    /// Joins the given texts with commas.
    /// </summary>
    static string Texts(params Text[] texts) => string.Join(",", texts.Select(t => t.text));

    [Fact]
    public void RegionScoring()
    {
        using (TestScene scene = new TestScene())
        {
            // The USSR gains 10 - 4 = 6, which would take the track from -15 to -21, past -20. So
            // VictoryUSSR appears.
            scene.World.m_VPTrack = -15;
            scene.Offer((102, 0, "Europe Scoring"));
            scene.Game.m_achievementManager.m_QueuedAchievements.Add("Scored");
            ActionPopup_Scoring popup = Show(scene, 4, 10);

            Assert.Equal("E U R O P E   S C O R I N G ", popup.m_titleText.text);
            // Battlegrounds 8, 9 and 18 give three flags, and the fourth stays empty because the
            // count is 3.
            Assert.Equal("France,West Germany,Italy,", string.Join(",", popup.m_USA_BattlegroundFlags0.Take(4).Select(f => f.flagImage.gameObject.activeSelf ? f.tooltip.m_tooltipText : "")));
            Assert.Equal(("Poland", "Finland"), (popup.m_USSR_BattlegroundFlags0[1].flagImage.sprite.name, popup.m_USSR_AdjacentFlags0[0].flagImage.sprite.name));
            // The USSR column shows 2 battlegrounds, 0 non-battlegrounds, 1 adjacent and
            // DOMINATION, with VP 2, 0, 1 and 7. The final 10 equals 2 + 0 + 1 + 7 here.
            Assert.Equal("2,0,1,DOMINATION,10,2,0,1,7", Texts(popup.m_USSR_BattlegroundText, popup.m_USSR_NonBattlegroundText, popup.m_USSR_AdjacentText, popup.m_USSR_RegionText, popup.m_USSR_FinalText,
                popup.m_USSR_BattlegroundVPText, popup.m_USSR_NonBattlegroundVPText, popup.m_USSR_AdjacentVPText, popup.m_USSR_RegionVPText));
            Assert.Equal("3,PRESENCE,3,0", Texts(popup.m_USA_BattlegroundText, popup.m_USA_RegionText, popup.m_USA_BattlegroundVPText, popup.m_USA_NonBattlegroundVPText));
            Assert.True(popup.m_USSR_AdjacentBase.activeSelf);
            Assert.Equal("Cancel Commit VictoryUSSR", Buttons(scene, popup));

            // Commit sends the offered option and commits once. It also turns on the waiting
            // message, unlocks the queued achievement, puts the marker on the VP track showing 6
            // with its USA part off, and closes the popup.
            popup.OnActionButtonCommit();
            Assert.Equal((102, 0, 0u), TwilightLib.SelectedOptions.Single());
            Assert.Equal((1, true), (TwilightLib.CommitCount, GameOptions.m_bShowWaitingMessage));
            Assert.Equal(new[] { "Scored" }, scene.Game.m_achievementManager.m_UnlockedAchievements);
            MarkerVictoryPoints marker = scene.Game.m_VictoryPointsMarker;
            Assert.Equal(("6", false), (marker.m_text.text, marker.m_USA.activeSelf));
            Assert.Same(scene.Game.m_VictoryPointsTrack.transform, marker.transform.parent);
            Assert.False(popup.gameObject.activeSelf);
        }
    }

    [Theory]
    [InlineData(14, 16, 10, 2, "Cancel Commit VictoryUSA", "10", "USA 06")]
    [InlineData(14, 15, 10, 2, "Cancel Commit", "10", "USA 05")]
    [InlineData(-14, 4, 10, 2, "Cancel Commit VictoryUSSR", "10", "USSR 06")]
    [InlineData(0, 10, 10, 2, "Cancel Commit", "10", "")]
    [InlineData(0, 0, 200, 3, "Cancel Commit VictoryUSSR", "WIN", "USSR WIN")]
    public void ScoringOutcome_WinsAtTwentyOnTheTrackOrByEuropeControl(int track, int usaVP, int ussrVP, int ussrState, string buttons, string ussrFinal, string gain)
    {
        using (TestScene scene = new TestScene())
        {
            scene.World.m_VPTrack = track;
            ActionPopup_Scoring popup = Show(scene, usaVP, ussrVP, ussrState);

            Assert.Equal((buttons, buttons.Contains("Victory")), (Buttons(scene, popup), popup.m_winner.activeSelf));
            Assert.Equal(ussrFinal, popup.m_USSR_FinalText.text);
            Assert.Equal(gain, popup.m_finalVP_Base_USA.activeSelf ? "USA " + popup.m_finalVP_Text_USA.text : popup.m_finalVP_Base_USSR.activeSelf ? "USSR " + popup.m_finalVP_Text_USSR.text : "");
            Assert.Equal((ussrState == 3, ussrState != 3), (popup.m_USSR_EuropeWin.activeSelf, popup.m_USSR_PDC_Base.activeSelf));
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ScoringNoCard_DoublesSouthAmericaAndCheckGoesToFinalScoring(bool finalScoring)
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            // m_bFinalScoring decides whether Check goes on to open the final scoring popup.
            scene.Game.m_bFinalScoring = finalScoring;
            ActionPopup_Scoring popup = Open(scene, 5, 81, 9, 2);
            popup.UpdateDisplayNoCard(5, scene.Game);

            // Region 5 with card 81 shows 6 VP for 3 USA battlegrounds and 2 for
            // non-battlegrounds. No adjacent or presence base is shown.
            Assert.Equal("6,2", Texts(popup.m_USA_BattlegroundVPText, popup.m_USA_NonBattlegroundVPText));
            Assert.False(popup.m_USA_AdjacentBase.activeSelf || popup.m_USA_PDC_Base.activeSelf);
            // The card object's name adds 100 to the card number: 81 becomes Card_181, as card 2
            // becomes Card_102 below.
            Assert.NotNull(scene.Part(popup, "m_cardLocator/Card_181"));
            Assert.Equal("Check", Buttons(scene, popup));

            popup.OnActionButtonCheck();
            // Check clears the marker text and closes the popup.
            Assert.Equal(string.Empty, scene.Game.m_VictoryPointsMarker.m_text.text);
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal(finalScoring, scene.Popup<DetailsPopup_FinalScoring>(EPopups.DETAILS_FINAL_SCORING).gameObject.activeSelf);
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ScoringCancel_ReturnsTheCardAndOpensTrapWhenOffered(bool trapOffered)
    {
        using (TestScene scene = new TestScene())
        {
            // The Trap option is sent as 41119 only when a trap should follow; option 1 leads to
            // no trap.
            scene.Offer((0, 40961, "Cancel"), (0, trapOffered ? 41119 : 1, "Trap"));
            TwilightCard card = scene.Game.GetComponent<TwilightCardManager>().GetCardFromInstanceID(102, true).GetComponent<TwilightCard>();
            // Card 2 is put among the resolving cards so the test can see Cancel remove it.
            scene.World.m_ResolvingCards.Add((ECard)2);
            ActionPopup_Scoring popup = Open(scene, 0, 2, 4, 10);
            popup.UpdateDisplay(TestScene.USSR, 2, card, scene.Game, false);

            popup.OnActionButtonCancel();
            // Cancel puts the card back in the local hand tray, clears the resolving cards and
            // sends the cancel option.
            Assert.Same(scene.Game.m_LocalPlayerHandTray.transform, card.transform.parent);
            Assert.Empty(scene.World.m_ResolvingCards);
            Assert.Equal((0, 40961, 0u), TwilightLib.SelectedOptions.Single());
            Assert.Equal(trapOffered, scene.Popup<ActionPopup_Trap>(EPopups.TRAP).gameObject.activeSelf);
        }
    }

    [Fact]
    public void ScoringForNoPlayer_ReadsNoRegion()
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_Scoring popup = Open(scene, 0, 2, 4, 10);
            // For player -1 nothing is read: the title stays empty and no card object is placed.
            popup.UpdateDisplay(-1, 2, null, scene.Game, false);

            Assert.Equal(string.Empty, popup.m_titleText.text);
            Assert.Null(scene.Part(popup, "m_cardLocator/Card_102"));
        }
    }
}
