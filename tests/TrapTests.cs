/*
 * Exercises the trap popup with a USSR trap state whose source card is 144 and whose escape target
 * is 4. Show stores that state and calls UpdateDisplay for a player, and StoreResult followed by
 * DisplayStoredResults shows a die result. OnActionButtonCheck and the skip button close the popup
 * through its animator. The tests check which parts are active, which cards sit under the locators
 * and which offered options are selected.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrapTests
{
    /// <summary>
    /// A discard id of 0 means no discard card; the failure test confirms that no Card_0 object
    /// appears.
    /// </summary>
    static GameData.PlayerTrapState Trapped(int discard = 0)
    {
        return new GameData.PlayerTrapState { trap_player_index = TestScene.USSR, trap_source_id = 144, trap_discard_card_id = discard, trap_escape_roll_target = 4 };
    }

    /// <summary>
    /// The state is always stored for USSR, whatever player is passed. Passing -1 therefore tests
    /// how the popup handles a missing player, not a missing state.
    /// </summary>
    static ActionPopup_Trap Show(TestScene scene, int player = TestScene.USSR)
    {
        TwilightLib.Put(Trapped(), TestScene.USSR);
        ActionPopup_Trap popup = scene.Open<ActionPopup_Trap>(EPopups.TRAP);
        popup.UpdateDisplay(player, 0);
        return popup;
    }

    [Fact]
    public void TrapEscape()
    {
        using (TestScene scene = new TestScene())
        {
            // Offering an option with hint 41116 makes the skip button and skip display appear in
            // the preview.
            scene.Offer((0, 41116, "Skip"));
            ActionPopup_Trap popup = Show(scene);

            Assert.Equal("B E A R   T R A P ", popup.m_titleText.text);
            Assert.False(scene.Part(popup, "m_cardLocator/Card_144").GetComponent<TwilightCard>().m_bFacedown);
            Assert.True(popup.m_skipButton.activeSelf && popup.m_skipDisplay.activeSelf);
            Assert.False(popup.m_rightSideResult.activeSelf || scene.Shown(popup, "m_ActionButton_Check"));
            Assert.True(scene.Played(SoundEffects.OpenTray));

            // The stored roll of 4 equals the target of 4 and counts as a success. The die sprite
            // is zero-based, so 4 shows m_dieSprites3, tinted with the popup's red colour for the
            // USSR player.
            popup.StoreResult(TestScene.USSR, 4, Trapped(105));
            popup.DisplayStoredResults();
            Assert.Equal("SUCCESS!", popup.m_dieMessage.text);
            UnityEngine.UI.Image die = popup.m_centerDie.GetComponent<UnityEngine.UI.Image>();
            Assert.Equal(("m_dieSprites3", popup.m_colorRed), (die.sprite.name, die.color));
            Assert.False(scene.Part(popup, "m_discardCardLocator/Card_105").GetComponent<TwilightCard>().m_bFacedown);
            // After the result is shown, the source card is still the only child of the card
            // locator.
            Assert.Single(popup.m_cardLocator.GetComponentsInChildren<TwilightCard>());
            Assert.True(popup.m_rightSideResult.activeSelf && scene.Shown(popup, "m_ActionButton_Check"));
            Assert.False(popup.m_skipButton.activeSelf || popup.m_skipDisplay.activeSelf);

            // Check starts the close animation and removes the discard card at once. The popup
            // object becomes inactive only after about 1.5 s of 0.1 s frames is stepped.
            popup.OnActionButtonCheck();
            Assert.False(popup.m_animator.GetBool("IsOpen"));
            Assert.Null(scene.Part(popup, "m_discardCardLocator/Card_105"));
            scene.Step(1.5f);
            Assert.False(popup.gameObject.activeSelf);
        }
    }

    [Fact]
    public void TrapResultAboveTheTarget_FailsWithoutDiscard()
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_Trap popup = scene.Open<ActionPopup_Trap>(EPopups.TRAP);
            // A roll of 5 is one above the target of 4, so it fails; with discard id 0, no discard
            // card is created.
            popup.StoreResult(TestScene.USSR, 5, Trapped());
            popup.DisplayStoredResults();

            Assert.Equal("FAILURE...", popup.m_dieMessage.text);
            Assert.Null(scene.Part(popup, "m_discardCardLocator/Card_0"));
        }
    }

    /// <summary>
    /// Offering any of these hints as a card choice hides both skip parts, even though the trap
    /// state is the same as in the escape test.
    /// </summary>
    [Theory]
    [InlineData(41108)]
    [InlineData(41114)]
    [InlineData(41115)]
    public void TrapPreview_ShowsNoSkipDisplayWhileACardCanBeChosen(int hint)
    {
        using (TestScene scene = new TestScene())
        {
            scene.Offer((0, hint, "Card"));
            ActionPopup_Trap popup = Show(scene);

            Assert.False(popup.m_skipDisplay.activeSelf || popup.m_skipButton.activeSelf);
        }
    }

    /// <summary>
    /// Pressing skip selects the hint 41116 option and closes the popup only when that hint is
    /// offered. With any other hint, nothing is selected and IsOpen stays true.
    /// </summary>
    [Theory]
    [InlineData(41116, true)]
    [InlineData(41108, false)]
    public void TrapSkipButton_ClosesOnlyWhenSkipIsOffered(int hint, bool closes)
    {
        using (TestScene scene = new TestScene())
        {
            scene.Offer((0, hint, "Skip"));
            ActionPopup_Trap popup = Show(scene);
            popup.OnSkipActionRoundButtonPressed();

            Assert.Equal(closes ? 1 : 0, TwilightLib.SelectedOptions.Count(o => o.selectionHint == 41116));
            Assert.Equal(!closes, popup.m_animator.GetBool("IsOpen"));
        }
    }

    [Fact]
    public void TrapForNoPlayer_ShowsNothing()
    {
        using (TestScene scene = new TestScene())
        {
            scene.Offer((0, 41116, "Skip"));
            // Player -1 leaves the title empty, creates no source card and hides both skip parts,
            // even though a skip option is offered.
            ActionPopup_Trap popup = Show(scene, -1);

            Assert.Equal(string.Empty, popup.m_titleText.text);
            Assert.Null(scene.Part(popup, "m_cardLocator/Card_144"));
            Assert.False(popup.m_skipDisplay.activeSelf || popup.m_skipButton.activeSelf);
        }
    }
}
