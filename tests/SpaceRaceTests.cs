/*
 * Drives the space race popup through TestScene as the USA player. Each test stores a space race
 * state for the USA seat, opens the popup and calls UpdateDisplay with a die roll, then checks
 * which wired parts are active, what text and sprites they carry and which options reach
 * TwilightLib. A roll of 0 gives the pre-roll view with Roll and Cancel, while a nonzero roll
 * gives the result view with Check. Marker positions are read back as strings of space indices, so
 * one expected value covers a whole track.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SpaceRaceTests
{
    /// <summary>
    /// Every call overwrites the USA state with the same required roll of 3 and a reward of 2 VP,
    /// so a roll of 3 or less succeeds. The next level is always current + 1, which is why a
    /// success moves the USA marker from 3 to 4. The card argument may be null; only the attempt
    /// test passes one, to check that it is reparented.
    /// </summary>
    static ActionPopup_SpaceRace Show(TestScene scene, int roll, int current = 3, int opponent = 5, TwilightCard card = null)
    {
        TwilightLib.Put(new GamePlayerSpaceRaceState
        {
            space_race_player_index = TestScene.USA, space_race_current_level = current, space_race_next_level = current + 1, space_race_opponent_level = opponent,
            space_race_required_roll = 3, space_race_advance_victory_points = 2, player_used_influence_reduction = 1, opponent_used_coup_reroll = 1
        }, TestScene.USA);
        ActionPopup_SpaceRace popup = scene.Open<ActionPopup_SpaceRace>(EPopups.SPACE_RACE);
        popup.UpdateDisplay(TestScene.USA, 80, card, roll);
        return popup;
    }

    /// <summary>
    /// Joins into one string the indices 0 to 8 whose part named track + index + "." + marker is
    /// active. For example, markers lit on spaces 4 and 5 give "45", and no lit space gives an
    /// empty string.
    /// </summary>
    static string Spaces(TestScene scene, Component popup, string track, string marker) => string.Concat(Enumerable.Range(0, 9).Where(i => scene.Shown(popup, track + i + "." + marker)));

    [Fact]
    public void SpaceRaceAttempt()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            scene.Offer((0, 41102, "Roll"), (0, 41103, "Cancel"));
            // The card object comes from instance 180, while card 80 is registered as resolving
            // and passed to UpdateDisplay. Cancelling must move this object back to the local hand
            // tray and clear the resolving list.
            TwilightCard card = scene.Game.GetComponent<TwilightCardManager>().GetCardFromInstanceID(180, true).GetComponent<TwilightCard>();
            scene.World.m_ResolvingCards.Add((ECard)80);
            ActionPopup_SpaceRace popup = Show(scene, 0, card: card);
            Assert.Same(scene.Part(popup, "m_cardLocator").transform, card.transform.parent);
            popup.OnActionButtonCancel();
            Assert.Same(scene.Game.m_LocalPlayerHandTray.transform, card.transform.parent);
            Assert.Empty(scene.World.m_ResolvingCards);
            // Cancel sends exactly one selection: the offered Cancel option, with a zero third
            // field.
            Assert.Equal((0, 41103, 0u), TwilightLib.SelectedOptions.Single());

            // Reopening with roll 0 and the default levels (USA 3, USSR 5) shows the standard
            // track. The expected string reads USA on 3, USSR on 5, the active USSR ability on 4
            // and 5, and no shared or used markers.
            Show(scene, 0);
            Assert.True(scene.Shown(popup, "m_StandardTrack") && !scene.Shown(popup, "m_AlternateTrack"));
            Assert.Equal("3,5,45,,", string.Join(",", new[] { "USA", "USSR", "ActiveAbilityUSSR", "Both", "AbilityUsedUSSR" }.Select(m => Spaces(scene, popup, "m_spaceRaceSpaces", m))));
            Assert.True(scene.Shown(popup, "m_ActionButton_Roll") && scene.Shown(popup, "m_ActionButton_Cancel") && !scene.Shown(popup, "m_ActionButton_Check"));
            Assert.False(scene.Shown(popup, "m_Result_VP_Display") || scene.Shown(popup, "m_Results_DieRoll"));
            Assert.True(scene.Played(SoundEffects.SpaceRace));

            // Roll submits the Roll option and hides the popup at once, without stepping a frame.
            popup.OnActionButtonRoll();
            Assert.Equal((0, 41102, 0u), TwilightLib.SelectedOptions.Last());
            Assert.False(popup.gameObject.activeSelf);

            Show(scene, 3);
            Assert.True(scene.Shown(popup, "m_ActionButton_Check") && !scene.Shown(popup, "m_ActionButton_Roll"));

            // The HUD track is fetched before Check so its markers can be compared before and
            // after the frame in which they update.
            HUD_SpaceRaceTrack hud = GameObject.Find("/uGui_HUD/HUD_Upper/SpaceRace").GetComponent<HUD_SpaceRaceTrack>();
            popup.OnActionButtonCheck();
            // Check applies the 2 VP advance reward to the shared victory point marker, on the USA
            // side.
            Assert.Equal(("2", true), (scene.Game.m_VictoryPointsMarker.m_text.text, scene.Game.m_VictoryPointsMarker.m_USA.activeSelf));
            Assert.False(popup.gameObject.activeSelf);
            Assert.True(hud.m_markersUSA[0].activeSelf);
            // Step(0.1f) runs exactly one 0.1 s frame: the loop runs at t = 0 and stops at t =
            // 0.1, which is not below 0.0999. The USA marker leaves space 0 only after that frame.
            scene.Step(0.1f);
            Assert.Equal((false, true, true), (hud.m_markersUSA[0].activeSelf, hud.m_markersUSA[3].activeSelf, hud.m_markersUSSR[5].activeSelf));
        }
    }

    /// <summary>
    /// The required roll is 3. Roll 3 succeeds, moves USA to space 4 and shows the 2 VP, while roll
    /// 4 fails and leaves USA on 3. The die sprite index is zero-based, so roll 3 shows
    /// m_dieSprites2.
    /// </summary>
    [Theory]
    [InlineData(3, "SUCCESS!", SoundEffects.DieRollSuccess, "4")]
    [InlineData(4, "FAILURE...", SoundEffects.DieRollFailure, "3")]
    public void SpaceRaceResult_SucceedsAtOrUnderTheRequiredRoll(int roll, string message, SoundEffects sound, string usaSpace)
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            ActionPopup_SpaceRace popup = Show(scene, roll);

            Assert.Equal(message, scene.Text(popup, "m_Results_DieRoll_MessageText"));
            Assert.Equal("m_dieSprites" + (roll - 1), scene.Part(popup, "m_Results_DieRoll_DieDisplay").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.True(scene.Played(sound) && !scene.Played(SoundEffects.SpaceRace));
            Assert.Equal(usaSpace, Spaces(scene, popup, "m_spaceRaceSpaces", "USA"));
            // The VP text counts only while its display is active, so the failure case passes
            // whether the display is hidden or empty.
            Assert.Equal(usaSpace == "4" ? "2" : "", scene.Shown(popup, "m_Result_VP_Display") ? scene.Text(popup, "m_Result_VP_Text_USA") : "");
        }
    }

    [Fact]
    public void SpaceRaceAlternateTrack_MarksAbilitiesTheLeaderUsed()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            // Setting additionalCardFlags to 8 switches the popup to the alternate track, so the
            // standard track must be hidden.
            scene.World.m_GameParameters.additionalCardFlags = 8;
            ActionPopup_SpaceRace popup = Show(scene, 0, 2, 6);

            Assert.True(scene.Shown(popup, "m_AlternateTrack") && !scene.Shown(popup, "m_StandardTrack"));
            // With USA on 2 and USSR on 6, the active USSR ability covers spaces 3 to 6 and a used
            // USSR ability shows on 4, while no USA used marker appears.
            Assert.Equal("2,6,3456,4,", string.Join(",", new[] { "USA", "USSR", "ActiveAbilityUSSR", "AbilityUsedUSSR", "AbilityUsedUSA" }.Select(m => Spaces(scene, popup, "m_AlternateSpaceRaceSpaces", m))));
        }
    }

    [Fact]
    public void SpaceRaceRollOfSevenOrMore_IsAnAutomaticSuccess()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            // A roll of 7 shows the automatic success panel instead of the die. It still awards 2
            // VP and plays neither die sound.
            ActionPopup_SpaceRace popup = Show(scene, 7);

            Assert.True(scene.Shown(popup, "m_Results_AutoSuccess") && !scene.Shown(popup, "m_Results_DieRoll"));
            Assert.Equal("2", scene.Text(popup, "m_Result_VP_Text_USA"));
            Assert.False(scene.Played(SoundEffects.DieRollSuccess) || scene.Played(SoundEffects.DieRollFailure));
        }
    }
}
