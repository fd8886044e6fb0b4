/*
 * xUnit tests for the six announcement popups, each run in a fresh TestScene that is disposed at
 * the end. A test opens a popup through scene.Open, sometimes after Prepare has set its automatic
 * flag and pause, and feeds it data. It then steps the scene by seconds and checks animator
 * states, widget texts, sprites and which objects are active. The Animator here turns a set
 * trigger into the current state only on a later step. So most state checks come right after a
 * Step, while GetBool checks made before any step still catch triggers that are pending.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class AnnounceTests
{
    /// <summary>
    /// Each Theory tagged with MemberData(nameof(All)) runs once for each of these six kinds.
    /// </summary>
    public static readonly TheoryData<EPopups> All = new TheoryData<EPopups>
    {
        EPopups.ANNOUNCE_DEFCON, EPopups.ANNOUNCE_END_TURN, EPopups.ANNOUNCE_HEADLINE,
        EPopups.ANNOUNCE_RESHUFFLE, EPopups.ANNOUNCE_ROUND, EPopups.ANNOUNCE_TURN
    };

    /// <summary>
    /// Reads layer 0 only. A trigger set since the last step is not visible here yet.
    /// </summary>
    static bool InState(Animator animator, string state)
    {
        return animator.GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    /// <summary>
    /// Arguments come in (card id, owner) pairs. For example InPlay(206, TestScene.USA) gives one
    /// card, 206, owned by that player, and an odd trailing value is dropped by the integer
    /// division.
    /// </summary>
    static GameEvent.CardInPlayStatus[] InPlay(params int[] idAndOwner)
    {
        GameEvent.CardInPlayStatus[] cards = new GameEvent.CardInPlayStatus[idAndOwner.Length / 2];
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i] = new GameEvent.CardInPlayStatus { sourcecard_instance_id = idAndOwner[2 * i], owner_index = idAndOwner[2 * i + 1] };
        }
        return cards;
    }

    /// <summary>
    /// Sets up the popup before it is opened, with its automatic flag and a 2.0-second pause. The
    /// 1.9 s plus 0.1 s steps below are sized against this pause. The dynamic result lets tests
    /// read m_ fields without a cast.
    /// </summary>
    static dynamic Prepare(TestScene scene, EPopups kind, bool bAutomatic)
    {
        dynamic popup = scene.Popup<Popup_Base>(kind);
        popup.SetDisplayAutomatic(bAutomatic);
        popup.m_PauseTime = 2.0f;
        return popup;
    }

    [Theory]
    [MemberData(nameof(All))]
    public void Announcements_AutomaticTimerAndDoubleClick(EPopups kind)
    {
        using (TestScene scene = new TestScene())
        {
            dynamic popup = Prepare(scene, kind, true);
            Popup_Base opened = scene.Open<Popup_Base>(kind);
            Animator animator = popup.m_animator;
            // Automatic mode must leave the button under the animator hidden.
            Assert.False(((GameObject)popup.m_animatorButton).activeSelf);

            opened.StartTimer();
            // At 1.9 of the 2.0 seconds the popup is still fading in, and the 0.1 that follows
            // reaches the pause, so FadeOut becomes the state.
            scene.Step(1.9f);
            Assert.True(InState(animator, "FadeIn"));
            scene.Step(0.1f);
            Assert.True(InState(animator, "FadeOut"));

            // A clickCount of 2 counts as a double click. It brings on Exit at the next step.
            popup.OnDoubleClick(new PointerEventData { clickCount = 2 });
            scene.Step(0.1f);
            Assert.True(InState(animator, "Exit"));

            // Closing must switch off both the popup and its announce base.
            opened.EndAnnounce();
            Assert.False(opened.gameObject.activeSelf);
            Assert.False(((GameObject)popup.m_announceBase).activeSelf);

            // A timer cut short by a double click stops with the popup; the next one runs in full.
            scene.Open<Popup_Base>(kind).StartTimer();
            scene.Step(0.5f);
            popup.OnDoubleClick(new PointerEventData { clickCount = 2 });
            scene.Step(0.1f);
            opened.EndAnnounce();
            // The reopened popup runs the full 1.9 + 0.1 seconds again before FadeOut.
            scene.Open<Popup_Base>(kind).StartTimer();
            scene.Step(1.9f);
            Assert.True(InState(animator, "FadeIn"));
            scene.Step(0.1f);
            Assert.True(InState(animator, "FadeOut"));
        }
    }

    [Theory]
    [MemberData(nameof(All))]
    public void Announcements_ManualWaitsForContinue(EPopups kind)
    {
        using (TestScene scene = new TestScene())
        {
            dynamic popup = Prepare(scene, kind, false);
            Popup_Base opened = scene.Open<Popup_Base>(kind);
            Animator animator = popup.m_animator;
            GameObject button = popup.m_animatorButton;
            // Manual mode shows the button, labelled Continue.
            Assert.True(button.activeSelf);
            Assert.Equal("Continue", ((Text)popup.m_animatorButtonText).text);

            opened.StartTimer();
            // Here neither a double click nor 3.0 seconds, well past the 2.0 pause, moves on from
            // FadeIn. Only the action button does.
            popup.OnDoubleClick(new PointerEventData { clickCount = 2 });
            scene.Step(3.0f);
            Assert.True(InState(animator, "FadeIn"));

            // The button hides at once, and FadeOut follows on the next step.
            opened.OnActionButtonGeneric();
            Assert.False(button.activeSelf);
            scene.Step(0.1f);
            Assert.True(InState(animator, "FadeOut"));
            opened.EndAnnounce();
            Assert.False(opened.gameObject.activeSelf);
        }
    }

    [Theory]
    [MemberData(nameof(All))]
    public void Announcements_SingleClickDoesNothing(EPopups kind)
    {
        using (TestScene scene = new TestScene())
        {
            dynamic popup = Prepare(scene, kind, true);
            scene.Open<Popup_Base>(kind);
            popup.OnDoubleClick(new PointerEventData { clickCount = 1 });
            // Checked before any step, so a false here also rules out a pending Exit trigger.
            Assert.False(((Animator)popup.m_animator).GetBool("Exit"));
            // 0.2 seconds is short of the 2.0 pause, so the popup is still in FadeIn.
            scene.Step(0.2f);
            Assert.True(InState(popup.m_animator, "FadeIn"));
        }
    }

    [Fact]
    public void DefconAnnouncement()
    {
        using (TestScene scene = new TestScene())
        {
            AnnouncePopup_Defcon popup = scene.Open<AnnouncePopup_Defcon>(EPopups.ANNOUNCE_DEFCON);
            // With (4, 3), only slot 2 of the first five is on, one below the second value.
            popup.SetDefconValues(4, 3);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(i == 2, popup.m_defconActiveObjects[i].activeSelf);
            }
        }
    }

    [Fact]
    public void DefconAnnouncement_ZeroLightsNone()
    {
        using (TestScene scene = new TestScene())
        {
            AnnouncePopup_Defcon popup = scene.Open<AnnouncePopup_Defcon>(EPopups.ANNOUNCE_DEFCON);
            popup.SetDefconValues(4, 1);
            // A second call with 0 must leave none of the first five on, whatever the first call
            // switched on.
            popup.SetDefconValues(1, 0);
            Assert.DoesNotContain(popup.m_defconActiveObjects.Take(5), o => o.activeSelf);
        }
    }

    [Fact]
    public void EndOfTurn()
    {
        using (TestScene scene = new TestScene())
        {
            // The dynamic from Prepare is converted to AnnouncePopup_EndTurn at run time.
            AnnouncePopup_EndTurn popup = Prepare(scene, EPopups.ANNOUNCE_END_TURN, true);
            // The data is set before Open, and the asserts below fix what it means. Both sides
            // show DEFCON 4. MilOps are USA 5 and USSR 1. Points lost are DEFCON minus MilOps,
            // floored at zero: USSR 4 - 1 = 3 and USA 0. Those 3 points show on the USA side, and
            // the DEFCON icon uses sprite 3.
            popup.SetEndTurnData(4, 1, 5, 2);
            scene.Open<AnnouncePopup_EndTurn>(EPopups.ANNOUNCE_END_TURN);

            Assert.True(scene.Played(SoundEffects.EndTurn));
            Assert.Equal("5", popup.m_USA_MilOps.text);
            Assert.Equal("4", popup.m_USA_DEFCON.text);
            Assert.Equal("0", popup.m_USA_PointsLost.text);
            Assert.Equal("1", popup.m_USSR_MilOps.text);
            Assert.Equal("4", popup.m_USSR_DEFCON.text);
            Assert.Equal("3", popup.m_USSR_PointsLost.text);
            Assert.True(popup.m_USASpaceRace.activeSelf);
            Assert.False(popup.m_USSRSpaceRace.activeSelf);
            Assert.Equal("m_DEFCON_Sprites3", popup.m_USA_DEFCON_Icon.sprite.name);
            Assert.Equal("3", popup.m_CombinedVictoryPoints.m_text.text);
            Assert.True(popup.m_CombinedVictoryPoints.m_USA.activeSelf);

            popup.StartTimer();
            // After the 2.0-second pause, the net points move onto the game's own marker, which
            // sits under the victory points track. The popup's combined marker hides, and the
            // popup fades out.
            scene.Step(2.0f);
            MarkerVictoryPoints marker = scene.Game.m_VictoryPointsMarker;
            Assert.Equal("3", marker.m_text.text);
            Assert.True(marker.m_USA.activeSelf);
            Assert.Same(scene.Game.m_VictoryPointsTrack.transform, marker.transform.parent);
            Assert.False(popup.m_CombinedVictoryPoints.gameObject.activeSelf);
            Assert.True(InState(popup.m_animator, "FadeOut"));

            // Blanking the marker text and then pressing the button must leave it blank, so the
            // points are applied only once.
            marker.m_text.text = "";
            popup.OnActionButtonGeneric();
            Assert.Equal("", marker.m_text.text);
        }
    }

    [Fact]
    public void EndOfTurn_ButtonBeforeTimerAnimatesOnce()
    {
        using (TestScene scene = new TestScene())
        {
            AnnouncePopup_EndTurn popup = Prepare(scene, EPopups.ANNOUNCE_END_TURN, true);
            // With (3, 3, 1, 1), USA loses 3 - 1 = 2, and the space race mark and the net points
            // go to the USSR side.
            popup.SetEndTurnData(3, 3, 1, 1);
            scene.Open<AnnouncePopup_EndTurn>(EPopups.ANNOUNCE_END_TURN);
            Assert.Equal("2", popup.m_USA_PointsLost.text);
            Assert.True(popup.m_USSRSpaceRace.activeSelf);
            Assert.False(popup.m_USASpaceRace.activeSelf);
            Assert.True(popup.m_CombinedVictoryPoints.m_USSR.activeSelf);

            popup.StartTimer();
            // Pressing the button before the pause ends applies the marker at once but sets no
            // FadeOut trigger.
            popup.OnActionButtonGeneric();
            MarkerVictoryPoints marker = scene.Game.m_VictoryPointsMarker;
            Assert.Equal("2", marker.m_text.text);
            Assert.True(marker.m_USSR.activeSelf);
            Assert.False(popup.m_animator.GetBool("FadeOut"));

            marker.m_text.text = "";
            // The timer still fades the popup out later, but it must not write the marker a second
            // time.
            scene.Step(2.0f);
            Assert.True(InState(popup.m_animator, "FadeOut"));
            Assert.Equal("", marker.m_text.text);
        }
    }

    [Fact]
    public void Headline()
    {
        using (TestScene scene = new TestScene())
        {
            AnnouncePopup_Headline popup = Prepare(scene, EPopups.ANNOUNCE_HEADLINE, false);
            // In manual mode with the space race shown, the Continue button stays visible.
            popup.SetHeadlineData(true, "Earth Satellite", "Animal in Space");
            scene.Open<AnnouncePopup_Headline>(EPopups.ANNOUNCE_HEADLINE);

            Assert.True(popup.m_SpaceRaceBase.activeSelf);
            Assert.Equal("Earth Satellite", popup.m_SpaceRacePlayer.text);
            Assert.Equal("Animal in Space", popup.m_SpaceRaceOpp.text);
            Assert.True(popup.m_animatorButton.activeSelf);
        }
    }

    [Fact]
    public void Headline_NoSpaceRaceForcesAutomatic()
    {
        using (TestScene scene = new TestScene())
        {
            AnnouncePopup_Headline popup = Prepare(scene, EPopups.ANNOUNCE_HEADLINE, false);
            // Without the space race, the button is hidden and the popup fades on the 2.0-second
            // timer, even though Prepare asked for manual mode.
            popup.SetHeadlineData(false, "Earth Satellite", "Animal in Space");
            scene.Open<AnnouncePopup_Headline>(EPopups.ANNOUNCE_HEADLINE);

            Assert.False(popup.m_SpaceRaceBase.activeSelf);
            Assert.False(popup.m_animatorButton.activeSelf);
            popup.StartTimer();
            scene.Step(2.0f);
            Assert.True(InState(popup.m_animator, "FadeOut"));
        }
    }

    [Fact]
    public void Reshuffle()
    {
        using (TestScene scene = new TestScene())
        {
            AnnouncePopup_Reshuffle popup = Prepare(scene, EPopups.ANNOUNCE_RESHUFFLE, false);
            scene.Open<AnnouncePopup_Reshuffle>(EPopups.ANNOUNCE_RESHUFFLE);
            popup.OnActionButtonGeneric();
            scene.Step(0.2f);
            Assert.True(InState(popup.m_animator, "FadeOut"));
            popup.EndAnnounce();
            Assert.False(popup.gameObject.activeSelf);

            AnnouncePopup_Turn next = scene.Open<AnnouncePopup_Turn>(EPopups.ANNOUNCE_TURN);
            // Calls on the reshuffle popup after it has closed must neither hide the Turn popup
            // opened since nor start a FadeOut.
            popup.EndAnnounce();
            popup.OnActionButtonGeneric();
            Assert.True(next.gameObject.activeSelf);
            Assert.False(popup.m_animator.GetBool("FadeOut"));
        }
    }

    [Fact]
    public void Round()
    {
        using (TestScene scene = new TestScene())
        {
            // Card 206 is put in play as USA's before Open. The later SetCardIcons for USSR is
            // expected to show NORAD.
            TwilightLib.Put(InPlay(206, TestScene.USA));
            AnnouncePopup_Round popup = scene.Open<AnnouncePopup_Round>(EPopups.ANNOUNCE_ROUND);
            // Remaining rounds include the current one, so round 6 of 7 gives 7 - 6 + 1 = 2.
            // MilOps of 2 against 3 needed, with the last flag true, shows the space race icon.
            popup.SetRoundNumber(3, 6, 7, 2, 3, true);
            // One score card with 2 rounds left is expected to give the Warning banner.
            popup.SetScoreCardCount(1);
            popup.SetCardIcons(TestScene.USSR, false, false);

            Assert.Equal("3", popup.m_turnText.text);
            Assert.Equal("6", popup.m_roundText.text);
            Assert.Equal("2 Rounds Remaining", popup.m_roundsRemainingText.text);
            Assert.Equal("2", popup.m_milOpsText.text);
            Assert.Equal("3", popup.m_milOpsNeededText.text);
            Assert.True(popup.m_spaceRaceIcon.activeSelf);
            Assert.True(popup.m_ScoreCardCountWarning.activeSelf);
            Assert.Equal("1 Score Card in Hand, Game LOSS at End of TURN imminent", popup.m_ScoreCardCountTextWarningText.text);
            Assert.True(popup.m_CardIcon_NORAD.activeSelf);
        }
    }

    [Theory]
    [InlineData(5, 1, "3 Rounds Remaining", "General", "1 Score Card currently in Hand")]
    [InlineData(2, 2, "6 Rounds Remaining", "General", "2 Score Cards currently in Hand")]
    [InlineData(5, 2, "3 Rounds Remaining", "Warning", "2 Score Cards in Hand, Game LOSS at End of TURN imminent")]
    [InlineData(5, 3, "3 Rounds Remaining", "Critical", "")]
    [InlineData(7, 1, "Final Round!", "Critical", "")]
    [InlineData(8, 0, "Final Round!", "", "")]
    public void Round_ScoreCardBanners(int round, int cards, string roundsText, string banner, string bannerText)
    {
        using (TestScene scene = new TestScene())
        {
            AnnouncePopup_Round popup = scene.Open<AnnouncePopup_Round>(EPopups.ANNOUNCE_ROUND);
            // Turn 5, with rounds out of 7. In these rows the count is 8 - round, down to "Final
            // Round!" at 7 or later. With no cards there is no banner. Cards equal to or above the
            // rounds left give Critical with no text, one fewer gives Warning, and fewer still
            // give General.
            popup.SetRoundNumber(5, round, 7, 0, 5, false);
            popup.SetScoreCardCount(cards);

            Assert.Equal(roundsText, popup.m_roundsRemainingText.text);
            Assert.False(popup.m_spaceRaceIcon.activeSelf);
            Assert.Equal(banner == "General", popup.m_ScoreCardCountGeneral.activeSelf);
            Assert.Equal(banner == "Warning", popup.m_ScoreCardCountWarning.activeSelf);
            Assert.Equal(banner == "Critical", popup.m_ScoreCardCountCritical.activeSelf);
            // The two texts are joined, so the banner not in use must hold an empty string.
            Assert.Equal(bannerText, popup.m_ScoreCardCountTextGeneralText.text + popup.m_ScoreCardCountTextWarningText.text);
        }
    }

    [Theory]
    [InlineData(TestScene.USSR, true, false, "MissileEnvy Trap ScarePurge Brezhnev VietnamRevolts FlowerPower NORAD")]
    [InlineData(TestScene.USA, false, true, "KremlinFlu CubanMissile Containment WeWillBuryYou NuclearSubs YuriSamantha NORAD")]
    public void Round_CardIconsFollowOwners(int player, bool missileEnvy, bool kremlinFlu, string shown)
    {
        using (TestScene scene = new TestScene())
        {
            // Eleven cards are put in play, each with owner 1 or 2.
            TwilightLib.Put(InPlay(142, 2, 140, 1, 131, 2, 125, 2, 151, 1, 109, 1, 150, 1, 141, 2, 159, 2, 209, 1, 206, 2));
            AnnouncePopup_Round popup = scene.Open<AnnouncePopup_Round>(EPopups.ANNOUNCE_ROUND);
            // MissileEnvy and KremlinFlu come from the two flags, and the rest depend on the
            // cards' owners against player.
            popup.SetCardIcons(player, missileEnvy, kremlinFlu);

            string[] icons = { "MissileEnvy", "KremlinFlu", "Trap", "CubanMissile", "ScarePurge", "Containment", "Brezhnev", "VietnamRevolts", "WeWillBuryYou", "NuclearSubs", "FlowerPower", "YuriSamantha", "NORAD" };
            foreach (string icon in icons)
            {
                // Each of the 13 icons must be shown exactly when it is listed in shown. The icon
                // name is the message, so a failure names it.
                Assert.True(shown.Split(' ').Contains(icon) == scene.Shown(popup, "m_CardIcon_" + icon), icon);
            }
        }
    }

    [Fact]
    public void Turn()
    {
        using (TestScene scene = new TestScene())
        {
            AnnouncePopup_Turn popup = scene.Open<AnnouncePopup_Turn>(EPopups.ANNOUNCE_TURN);
            // Turn 4 is the first MID turn, so the cards-added banner is shown. The turn sprite
            // and music track both use index 3. The extra action of 1 gives the USSR 8 rounds
            // against the USA's 7.
            popup.SetTurnNumber(4, 8, 8, 1);

            Assert.Equal("4", popup.m_turnText.text);
            Assert.Equal("MID", popup.m_WarText.text);
            Assert.True(popup.m_CardsAddedBase.activeSelf);
            Assert.Equal("MID WAR Cards added", popup.m_CardsAddedText.text);
            Assert.Equal("m_turnSprites3", popup.m_turnImage.sprite.name);
            Assert.True(scene.Game.m_musicHandler.m_TurnTrackAudio[3].isPlaying);
            Assert.Equal("9 Cards in Hand", popup.m_USACardsDrawn.text);
            Assert.Equal("7 Action Rounds", popup.m_USAActionRounds.text);
            Assert.Equal("8 Action Rounds", popup.m_USSRActionRounds.text);
            Assert.True(popup.m_USSRSpaceRaceExtraAction.activeSelf);
            Assert.False(popup.m_USASpaceRaceExtraAction.activeSelf);
        }
    }

    [Theory]
    [InlineData(1, 0, "EARLY", "", "8", "6", "6")]
    [InlineData(3, 2, "EARLY", "", "8", "7", "6")]
    [InlineData(7, 0, "MID", "", "9", "7", "7")]
    [InlineData(8, 2, "LATE", "LATE WAR Cards added", "9", "8", "7")]
    [InlineData(10, 0, "LATE", "Final Scoring at End of Turn!", "9", "7", "7")]
    public void Turn_PeriodBannerHandAndRounds(int turn, int extra, string war, string banner, string hand, string usaRounds, string ussrRounds)
    {
        using (TestScene scene = new TestScene())
        {
            AnnouncePopup_Turn popup = scene.Open<AnnouncePopup_Turn>(EPopups.ANNOUNCE_TURN);
            // In these rows turns 1 to 3 are EARLY, with 8 cards and 6 base rounds. Turns 4 to 7
            // are MID and turn 8 onward LATE, with 9 cards and 7 base rounds. An extra of 2 adds
            // one round to the USA. The banner appears only at turn 8, and at turn 10 for final
            // scoring.
            popup.SetTurnNumber(turn, 7, 7, extra);

            Assert.Equal(war, popup.m_WarText.text);
            Assert.Equal(banner != "", popup.m_CardsAddedBase.activeSelf);
            Assert.Equal(banner, popup.m_CardsAddedText.text);
            Assert.Equal(hand + " Cards in Hand", popup.m_USSRCardsDrawn.text);
            Assert.Equal(usaRounds + " Action Rounds", popup.m_USAActionRounds.text);
            Assert.Equal(ussrRounds + " Action Rounds", popup.m_USSRActionRounds.text);
            Assert.Equal(extra == 2, popup.m_USASpaceRaceExtraAction.activeSelf);
        }
    }
}
