/*
 * Tests the detail popups for the DEFCON track, final scoring and the space race. Each test first
 * writes game state into the scene's world or into TwilightLib, then opens the popup through
 * scene.Open and checks which parts are active and what text and colors they show. Defcon and
 * SpaceRace are setup helpers and must run before the popup opens, because the DEFCON and space
 * race popups are checked right after Open with no separate update. The final scoring popup is
 * different: it is opened first and then filled by UpdateDisplay. Some tests end by pressing the
 * check button to see the popup close.
 */
using UnityEngine;
using Xunit;

public class DetailsTests
{
    /// <summary>
    /// Writes the level and both military-ops counts straight into the world: index 0 of
    /// m_MilitaryOps is the USSR count and index 1 the USA count.
    /// </summary>
    static void Defcon(TestScene scene, int level, int ussrOps, int usaOps)
    {
        scene.World.m_DefconLevel = level;
        scene.World.m_MilitaryOps[0] = ussrOps;
        scene.World.m_MilitaryOps[1] = usaOps;
    }

    [Fact]
    public void DefconDetails()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            Defcon(scene, 3, 4, 2);
            DetailsPopup_Defcon popup = scene.Open<DetailsPopup_Defcon>(EPopups.DETAILS_DEFCON);

            Assert.True(popup.gameObject.activeSelf);
            // The scene's local player is US, so only the USA-side display is active.
            Assert.True(popup.m_USA_Display.activeSelf);
            Assert.False(popup.m_USSR_Display.activeSelf);
            // Level 3 lights track entry 2, one below the level; entries 0 and 3 stay off.
            Assert.True(popup.m_defconTrack[2].activeSelf);
            Assert.False(popup.m_defconTrack[0].activeSelf);
            Assert.False(popup.m_defconTrack[3].activeSelf);
            // Each ops marker sits on the space equal to its count: USSR on 4, USA on 2. Both
            // stays off on space 2 because the counts differ, and space 0 is empty.
            Assert.True(popup.m_milOpsSpaces[4].USSR.activeSelf);
            Assert.False(popup.m_milOpsSpaces[4].USA.activeSelf);
            Assert.True(popup.m_milOpsSpaces[2].USA.activeSelf);
            Assert.False(popup.m_milOpsSpaces[2].USSR.activeSelf);
            Assert.False(popup.m_milOpsSpaces[2].Both.activeSelf);
            Assert.False(popup.m_milOpsSpaces[0].USSR.activeSelf);
            // Opening the popup also plays the DEFCON change sound and shows the check button.
            Assert.True(scene.Played(SoundEffects.DefconChange));
            Assert.True(scene.Shown(popup, "m_ActionButton_Check"));

            // The check button hides both the popup and its own button.
            popup.OnActionButtonCheck();
            Assert.False(popup.gameObject.activeSelf);
            Assert.False(scene.Shown(popup, "m_ActionButton_Check"));
        }
    }

    /// <summary>
    /// The last space is index k_ArraySize - 1. Row one puts only the USSR count there and row two
    /// only the USA count. In row three both counts run past the end (k_ArraySize + 1 and 40), so
    /// both land on the last space and the Both marker is expected.
    /// </summary>
    [Theory]
    [InlineData(Scene.k_ArraySize - 1, 3, "USSR")]
    [InlineData(2, Scene.k_ArraySize - 1, "USA")]
    [InlineData(Scene.k_ArraySize + 1, 40, "Both")]
    public void DefconDetails_OpsPastTheLastSpaceLandOnIt(int ussrOps, int usaOps, string marker)
    {
        using (TestScene scene = new TestScene())
        {
            Defcon(scene, 2, ussrOps, usaOps);
            DetailsPopup_Defcon popup = scene.Open<DetailsPopup_Defcon>(EPopups.DETAILS_DEFCON);

            // For each marker kind, only the expected marker shows on the last space, and nothing
            // shows on the space before it. Counts past the end are therefore held on the final
            // space and not spread onto a neighbouring one.
            foreach (string part in new[] { "USSR", "USA", "Both" })
            {
                Assert.Equal(part == marker, scene.Shown(popup, "m_milOpsSpaces" + (Scene.k_ArraySize - 1) + "." + part));
                Assert.False(scene.Shown(popup, "m_milOpsSpaces" + (Scene.k_ArraySize - 2) + "." + part));
            }
        }
    }

    /// <summary>
    /// Builds one region's final-score entry from the two sides' victory points.
    /// </summary>
    static GameData.RegionFinalScore Region(int ussr, int usa)
    {
        return new GameData.RegionFinalScore { region_victory_points_ussr = ussr, region_victory_points_usa = usa };
    }

    [Fact]
    public void FinalScoring()
    {
        using (TestScene scene = new TestScene())
        {
            TwilightLib.Put(new GameData.GameFinalScoreState
            {
                region = new[] { Region(8, 5), Region(2, 6), Region(3, 3), Region(0, 3), Region(6, 0), Region(0, 0) },
                china_card = 1
            });
            DetailsPopup_FinalScoring popup = scene.Open<DetailsPopup_FinalScoring>(EPopups.DETAILS_FINAL_SCORING);
            popup.UpdateDisplay(scene.Game);

            // TestScene here is built without a player, and the USSR display is the active one.
            Assert.True(popup.gameObject.activeSelf);
            Assert.True(popup.m_USSR_Display.activeSelf);
            Assert.False(popup.m_USA_Display.activeSelf);
            DetailsPopup_FinalScoring.FinalScorePanel[] panels = popup.m_scorePanels;
            // Each region shows the gap between the two sides, padded to two digits: 8 against 5
            // gives "03", 2 against 6 gives "04", and the ties 3 against 3 and 0 against 0 give
            // "00".
            Assert.Equal(new[] { "03", "04", "00", "03", "06", "00" }, System.Array.ConvertAll(panels, p => p.regionScore.text)[..6]);
            // Region 0 goes to the USSR: USSR background, white score and only the USSR icon.
            // Region 1 goes to the USA. The tied region 2 gets the neutral color, black text and
            // no icon.
            Assert.Equal(popup.m_colorUSSR, panels[0].background.color);
            Assert.Equal(Color.white, panels[0].regionScore.color);
            Assert.True(panels[0].iconUSSR.activeSelf);
            Assert.False(panels[0].iconUSA.activeSelf);
            Assert.Equal(popup.m_colorUSA, panels[1].background.color);
            Assert.True(panels[1].iconUSA.activeSelf);
            Assert.False(panels[1].iconUSSR.activeSelf);
            Assert.Equal(popup.m_colorNeutral, panels[2].background.color);
            Assert.Equal(Color.black, panels[2].regionScore.color);
            Assert.False(panels[2].iconUSSR.activeSelf);
            Assert.False(panels[2].iconUSA.activeSelf);
            // Bar index i stands for i + 1 points. USSR 8 lights bar 7 but not bar 8, and USA 5
            // lights bar 4 but not bar 5.
            Assert.True(panels[0].scorePanel.m_barsUSSR[7].activeSelf);
            Assert.False(panels[0].scorePanel.m_barsUSSR[8].activeSelf);
            Assert.True(panels[0].scorePanel.m_barsUSA[4].activeSelf);
            Assert.False(panels[0].scorePanel.m_barsUSA[5].activeSelf);

            // china_card = 1 places the China card on the USA side.
            Assert.True(popup.m_ChinaCardUSA.activeSelf);
            Assert.False(popup.m_ChinaCardUSSR.activeSelf);
            // Each total adds only the margins of regions that side won. USSR gets 3 + 6 = 9 from
            // regions 0 and 4, USA gets 4 + 3 = 7 from regions 1 and 3, and tied regions add
            // nothing.
            Assert.Equal("09", popup.m_finalScoreUSSR.text);
            Assert.Equal("07", popup.m_finalScoreUSA.text);
            // USA 7 - USSR 9 + China card 1
            Assert.Equal("01", popup.m_finalScore.text);
            // The net result leans to the USSR by 1, so the score is white on the USSR color and
            // the text carries no sign.
            Assert.Equal(Color.white, popup.m_finalScore.color);
            Assert.Equal(popup.m_colorUSSR, popup.m_finalScoreBackground.color);
        }
    }

    [Fact]
    public void FinalScoring_NoDataLeavesTheDisplay()
    {
        // No score state is stored, so UpdateDisplay writes no scores. The texts stay empty, and
        // the USSR icon and the USA China card stay active as the opened popup had them.
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            DetailsPopup_FinalScoring popup = scene.Open<DetailsPopup_FinalScoring>(EPopups.DETAILS_FINAL_SCORING);
            popup.UpdateDisplay(scene.Game);

            // The side display still follows the local US player even without score data.
            Assert.True(popup.m_USA_Display.activeSelf);
            Assert.False(popup.m_USSR_Display.activeSelf);
            Assert.Equal(string.Empty, popup.m_scorePanels[0].regionScore.text);
            Assert.True(popup.m_scorePanels[0].iconUSSR.activeSelf);
            Assert.True(popup.m_ChinaCardUSA.activeSelf);
            Assert.Equal(string.Empty, popup.m_finalScore.text);
        }
    }

    /// <summary>
    /// Stores a space race state under the player index, sets the extra-card flags, then opens the
    /// popup. The used arguments pack two bits: bit 0 is the coup reroll and bit 1 the influence
    /// reduction, so 1 means only the reroll and 3 means both.
    /// </summary>
    static DetailsPopup_SpaceRace SpaceRace(TestScene scene, int player, int level, int opponentLevel, int playerUsed, int opponentUsed, uint flags)
    {
        TwilightLib.Put(new GamePlayerSpaceRaceState
        {
            space_race_player_index = player, space_race_current_level = level, space_race_opponent_level = opponentLevel,
            player_used_coup_reroll = playerUsed & 1, player_used_influence_reduction = playerUsed >> 1,
            opponent_used_coup_reroll = opponentUsed & 1, opponent_used_influence_reduction = opponentUsed >> 1
        }, player);
        scene.World.m_GameParameters.additionalCardFlags = flags;
        return scene.Open<DetailsPopup_SpaceRace>(EPopups.DETAILS_SPACE_RACE);
    }

    [Fact]
    public void SpaceRaceDetails()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            // the local USA at 6 used its coup reroll; the USSR's flags are set but it trails
            DetailsPopup_SpaceRace popup = SpaceRace(scene, TestScene.USA, 6, 3, 1, 3, 9);

            // Flags 9 choose the alternate track; flags 0 further down choose the standard one.
            Assert.True(scene.Shown(popup, "m_AlternateTrack"));
            Assert.False(scene.Shown(popup, "m_StandardTrack"));
            Assert.True(scene.Shown(popup, "m_USA_Display"));
            Assert.False(scene.Shown(popup, "m_USSR_Display"));
            // The USA at 6 and the USSR at 3 each get their own marker on their own space, and no
            // Both marker appears.
            Assert.True(scene.Shown(popup, "m_AlternateSpaceRaceSpaces6.USA"));
            Assert.True(scene.Shown(popup, "m_AlternateSpaceRaceSpaces3.USSR"));
            Assert.False(scene.Shown(popup, "m_AlternateSpaceRaceSpaces3.USA"));
            Assert.False(scene.Shown(popup, "m_AlternateSpaceRaceSpaces6.Both"));
            // On the alternate track the USA at 6 shows ability markers on spaces 4 and 6 but not
            // on 3 or 7. The used coup reroll adds AbilityUsedUSA only on space 4.
            Assert.False(scene.Shown(popup, "m_AlternateSpaceRaceSpaces3.ActiveAbilityUSA"));
            Assert.True(scene.Shown(popup, "m_AlternateSpaceRaceSpaces4.ActiveAbilityUSA"));
            Assert.True(scene.Shown(popup, "m_AlternateSpaceRaceSpaces6.ActiveAbilityUSA"));
            Assert.False(scene.Shown(popup, "m_AlternateSpaceRaceSpaces7.ActiveAbilityUSA"));
            Assert.False(scene.Shown(popup, "m_AlternateSpaceRaceSpaces2.ActiveAbilityUSSR"));
            Assert.True(scene.Shown(popup, "m_AlternateSpaceRaceSpaces4.AbilityUsedUSA"));
            Assert.False(scene.Shown(popup, "m_AlternateSpaceRaceSpaces6.AbilityUsedUSA"));
            // The USSR has both abilities flagged as used but is only at 3, so no USSR used
            // markers show on 4 or 6.
            Assert.False(scene.Shown(popup, "m_AlternateSpaceRaceSpaces4.AbilityUsedUSSR"));
            Assert.False(scene.Shown(popup, "m_AlternateSpaceRaceSpaces6.AbilityUsedUSSR"));
            Assert.True(scene.Played(SoundEffects.SpaceDetails));
            Assert.True(scene.Shown(popup, "m_ActionButton_Check"));

            // With flags 0 the standard track takes over. There the active ability shows on space
            // 5, and space 4 gets no used marker.
            popup = SpaceRace(scene, TestScene.USA, 6, 3, 1, 3, 0);
            Assert.True(scene.Shown(popup, "m_StandardTrack"));
            Assert.False(scene.Shown(popup, "m_AlternateTrack"));
            Assert.True(scene.Shown(popup, "m_spaceRaceSpaces6.USA"));
            Assert.True(scene.Shown(popup, "m_spaceRaceSpaces5.ActiveAbilityUSA"));
            Assert.False(scene.Shown(popup, "m_spaceRaceSpaces4.AbilityUsedUSA"));

            popup.OnActionButtonCheck();
            Assert.False(popup.gameObject.activeSelf);
        }
    }

    [Fact]
    public void SpaceRaceDetails_OpponentAheadOfTheLocalUssr()
    {
        using (TestScene scene = new TestScene())
        {
            // The opponent USA at 7 has both abilities used and gets used markers on 4 and 6. An
            // active marker shows on 3 but not on 2, while the local USSR sits at 2.
            DetailsPopup_SpaceRace popup = SpaceRace(scene, TestScene.USSR, 2, 7, 0, 3, 8);

            Assert.True(scene.Shown(popup, "m_USSR_Display"));
            Assert.True(scene.Shown(popup, "m_AlternateSpaceRaceSpaces7.USA"));
            Assert.True(scene.Shown(popup, "m_AlternateSpaceRaceSpaces2.USSR"));
            Assert.True(scene.Shown(popup, "m_AlternateSpaceRaceSpaces3.ActiveAbilityUSA"));
            Assert.False(scene.Shown(popup, "m_AlternateSpaceRaceSpaces2.ActiveAbilityUSA"));
            Assert.True(scene.Shown(popup, "m_AlternateSpaceRaceSpaces4.AbilityUsedUSA"));
            Assert.True(scene.Shown(popup, "m_AlternateSpaceRaceSpaces6.AbilityUsedUSA"));
            Assert.False(scene.Shown(popup, "m_AlternateSpaceRaceSpaces4.AbilityUsedUSSR"));
        }
    }

    [Fact]
    public void SpaceRaceDetails_EqualLevelsShowBoth()
    {
        using (TestScene scene = new TestScene())
        {
            // Both sides are at 6 with everything used. Only the Both marker on space 6 shows, and
            // every other part stays off on every space.
            DetailsPopup_SpaceRace popup = SpaceRace(scene, TestScene.USSR, 6, 6, 3, 3, 8);

            for (int i = 0; i < Scene.k_ArraySize; i++)
            {
                string space = "m_AlternateSpaceRaceSpaces" + i + ".";
                Assert.Equal(i == 6, scene.Shown(popup, space + "Both"));
                foreach (string part in new[] { "USSR", "USA", "ActiveAbilityUSSR", "ActiveAbilityUSA", "AbilityUsedUSSR", "AbilityUsedUSA" })
                {
                    Assert.False(scene.Shown(popup, space + part));
                }
            }
        }
    }
}
