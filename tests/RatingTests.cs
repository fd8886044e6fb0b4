/*
 * Tests the online rating popup. For each side it shows the old rating, the new rating, the size
 * of the change and an up or down arrow, taken from the result stored for
 * TwilightLib.CurrentGameID. Result stores that game result. The tests store or change results
 * between steps to see when the popup reads them and what it blanks when no result exists.
 */
using Xunit;

public class RatingTests
{
    const uint Game = 5;

    /// <summary>
    /// Builds a two-slot result array and fills it in the order given, so any slot not filled stays
    /// default. The second test lists the USSR first and still gets the right sides, so results are
    /// matched to sides by userID, not by slot.
    /// </summary>
    static void Result(uint gameID, params (int user, uint before, uint after)[] players)
    {
        NetworkGameResultData.PlayerResult[] results = new NetworkGameResultData.PlayerResult[2];
        for (int i = 0; i < players.Length; i++)
        {
            results[i] = new NetworkGameResultData.PlayerResult { userID = players[i].user, initialRating = players[i].before, updatedRating = players[i].after };
        }
        TwilightLib.Put(new NetworkGameResultData { result_player_data = results }, (int)gameID);
    }

    [Fact]
    public void OnlineRating()
    {
        using (TestScene scene = new TestScene())
        {
            TwilightLib.CurrentGameID = Game;
            DetailsPopup_OnlinePlayerRating popup = scene.Open<DetailsPopup_OnlinePlayerRating>(EPopups.DETAILS_ONLINE_PLAYER_RATING);
            popup.UpdateDisplay();

            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal("Nikita", popup.m_PlayerNameUSSR.text);
            Assert.Equal("Jack", popup.m_PlayerNameUS.text);
            // No result is stored yet, so a step leaves the new rating blank.
            scene.Step(0.1f);
            Assert.Equal(string.Empty, popup.m_NewRatingUS.text);

            // USA 1500 to 1488 shows a change of "12" with the down arrow. USSR 1400 to 1412 shows
            // "12" with the up arrow. Each side's old rating is also kept in a field.
            Result(Game, (TestScene.USA, 1500, 1488), (TestScene.USSR, 1400, 1412));
            scene.Step(0.1f);

            Assert.Equal("1500", popup.m_PreviousRatingUS.text);
            Assert.Equal("1488", popup.m_NewRatingUS.text);
            Assert.Equal("12", popup.m_RatingChangeUS.text);
            Assert.True(popup.m_RatingArrowDownUS.activeSelf);
            Assert.False(popup.m_RatingArrowUpUS.activeSelf);
            Assert.Equal(1500, popup.m_USA_OldRating);
            Assert.Equal("1400", popup.m_PreviousRatingUSSR.text);
            Assert.Equal("1412", popup.m_NewRatingUSSR.text);
            Assert.Equal("12", popup.m_RatingChangeUSSR.text);
            Assert.True(popup.m_RatingArrowUpUSSR.activeSelf);
            Assert.False(popup.m_RatingArrowDownUSSR.activeSelf);
            Assert.Equal(1400, popup.m_USSR_OldRating);

            // Once a result is on screen, a later result for the same game does not replace it on
            // the next step.
            Result(Game, (TestScene.USA, 1600, 1700), (TestScene.USSR, 1600, 1500));
            scene.Step(0.1f);
            Assert.Equal("1488", popup.m_NewRatingUS.text);
        }
    }

    [Fact]
    public void OnlineRating_NoResultYetBlanksTheRatings()
    {
        using (TestScene scene = new TestScene())
        {
            Result(Game, (TestScene.USSR, 1500, 1500), (TestScene.USA, 1500, 1510));
            TwilightLib.CurrentGameID = Game;
            DetailsPopup_OnlinePlayerRating popup = scene.Open<DetailsPopup_OnlinePlayerRating>(EPopups.DETAILS_ONLINE_PLAYER_RATING);
            popup.UpdateDisplay();
            // An unchanged rating shows "0" with neither arrow.
            Assert.Equal("0", popup.m_RatingChangeUSSR.text);
            Assert.False(popup.m_RatingArrowUpUSSR.activeSelf);
            Assert.False(popup.m_RatingArrowDownUSSR.activeSelf);
            Assert.True(popup.m_RatingArrowUpUS.activeSelf);

            // Pointing at a game with no stored result blanks every rating text and arrow and sets
            // both old ratings to 0. The player names stay.
            TwilightLib.CurrentGameID = Game + 1;
            popup.UpdateDisplay();

            Assert.Equal(string.Empty, popup.m_PreviousRatingUSSR.text);
            Assert.Equal(string.Empty, popup.m_NewRatingUS.text);
            Assert.Equal(string.Empty, popup.m_RatingChangeUS.text);
            Assert.False(popup.m_RatingArrowUpUS.activeSelf);
            Assert.Equal(0, popup.m_USA_OldRating);
            Assert.Equal(0, popup.m_USSR_OldRating);
            Assert.Equal("Jack", popup.m_PlayerNameUS.text);
        }
    }
}
