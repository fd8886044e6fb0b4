/*
 * Tests the game-over popup. Open sets one victory line for each side, so the description text can
 * be checked. UpdateDisplay takes the winner index and an end-type number, and from them chooses
 * the side colors, button sprites, winner and loser names, the description and the win-condition
 * text. The first test also covers hiding the popup and its delayed close after the popup manager
 * is set to NONE.
 */
using UnityEngine;
using Xunit;

public class GameOverTests
{
    /// <summary>
    /// Replaces both line arrays with one entry each, so the description the popup picks is known
    /// in advance.
    /// </summary>
    static DetailsPopup_GameOver Open(TestScene scene)
    {
        DetailsPopup_GameOver popup = scene.Open<DetailsPopup_GameOver>(EPopups.DETAILS_GAME_OVER);
        popup.m_USA_VictoryLines = new[] { "Freedom prevails." };
        popup.m_USSR_VictoryLines = new[] { "The revolution prevails." };
        return popup;
    }

    [Fact]
    public void GameOver()
    {
        using (TestScene scene = new TestScene())
        {
            DetailsPopup_GameOver popup = Open(scene);
            // The check button is switched off first, so the test can see that UpdateDisplay turns
            // it back on.
            popup.m_checkButton.SetActive(false);
            popup.UpdateDisplay(TestScene.USA, (int)GameOverType.VictoryPoints);

            Assert.True(popup.m_checkButton.activeSelf);
            Assert.Equal(popup.m_colorizer.m_colorUSA, popup.m_colorizer.m_images[0].color);
            // A USA win puts theme sprite 1 on button images 0 and 15; the USSR wins further down
            // use sprite 0.
            Assert.Same(popup.m_buttonThemeSprites[1], popup.m_buttonImages[0].sprite);
            Assert.Same(popup.m_buttonThemeSprites[1], popup.m_buttonImages[15].sprite);
            Assert.Equal("Jack", popup.m_NameWinner.text);
            Assert.Equal("Nikita", popup.m_NameLoser.text);
            Assert.Equal("Freedom prevails.", popup.m_TextDesc.text);
            Assert.Equal("The Game was Ended by Victory Point Track", popup.m_WinConditionText.text);

            // Hiding shows the show button and the spacer, and unhiding removes the show button
            // again.
            popup.SetHideValue(true);
            Assert.True(popup.GetIsHidden());
            Assert.True(popup.m_showButton.activeSelf);
            Assert.True(popup.m_buttonSpacer.activeSelf);
            popup.SetHideValue(false);
            Assert.False(popup.GetIsHidden());
            Assert.False(popup.m_showButton.activeSelf);

            // Stepping alone keeps the popup open. The close only starts once the manager's popup
            // is set to NONE.
            scene.Step(0.5f);
            Assert.True(popup.gameObject.activeSelf);
            scene.Popups.SetPopup(EPopups.NONE);
            // trigger consumed in the first frame, then 0.25 s a frame: 1.0 s is not yet past
            scene.Step(1.25f, 0.25f);
            Assert.True(popup.gameObject.activeSelf);
            // One more 0.25 s step passes the delay, and the popup deactivates.
            scene.Step(0.25f, 0.25f);
            Assert.False(popup.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// The USSR wins every row. Only the Forfeit text depends on the local player: it reads as the
    /// opponent's forfeit when the local USSR wins, and as the local player's forfeit when the
    /// local player is US.
    /// </summary>
    [Theory]
    [InlineData(GameOverType.EuropeControl, EPlayer.USSR, TestScene.USSR, "The Game was Ended by European Control!")]
    [InlineData(GameOverType.FinalScoring, EPlayer.USSR, TestScene.USSR, "The Game was Ended by Final Scoring!")]
    [InlineData(GameOverType.DEFCON, EPlayer.USSR, TestScene.USSR, "The Game was Ended by DEFCON 1!")]
    [InlineData(GameOverType.HeldCards, EPlayer.USSR, TestScene.USSR, "The Game was Ended by Held Scoring Cards!")]
    [InlineData(GameOverType.CubanMissileCrisis, EPlayer.USSR, TestScene.USSR, "The Game was Ended by Cuban Missile Crisis!")]
    [InlineData(GameOverType.Wargames, EPlayer.USSR, TestScene.USSR, "The Game was Ended by Wargames!")]
    [InlineData(GameOverType.Forfeit, EPlayer.USSR, TestScene.USSR, "Your Opponent has Forfeited the Game!")]
    [InlineData(GameOverType.Forfeit, EPlayer.US, TestScene.USSR, "You have Forfeited the Game!")]
    public void GameOver_EndTypeText(GameOverType endType, EPlayer local, int winner, string text)
    {
        using (TestScene scene = new TestScene(local))
        {
            DetailsPopup_GameOver popup = Open(scene);
            popup.UpdateDisplay(winner, (int)endType);

            Assert.Equal(text, popup.m_WinConditionText.text);
            Assert.Equal("Nikita", popup.m_NameWinner.text);
            Assert.Equal("Jack", popup.m_NameLoser.text);
            Assert.Equal("The revolution prevails.", popup.m_TextDesc.text);
            Assert.Equal(popup.m_colorizer.m_colorUSSR, popup.m_colorizer.m_images[0].color);
            Assert.Same(popup.m_buttonThemeSprites[0], popup.m_buttonImages[0].sprite);
        }
    }

    [Fact]
    public void GameOver_UnknownEndType()
    {
        using (TestScene scene = new TestScene())
        {
            DetailsPopup_GameOver popup = Open(scene);
            // 99 matches none of the end types used here, so the generic ending text is shown
            // while the names still follow the winner.
            popup.UpdateDisplay(TestScene.USA, 99);

            Assert.Equal("The Game has Ended!", popup.m_WinConditionText.text);
            Assert.Equal("Jack", popup.m_NameWinner.text);
        }
    }
}
