/*
 * Exercises the bidding popup inside a TestScene: each test offers one bid option, opens the
 * popup, drives its arrow buttons, side toggle and confirm button, and checks the shown text and
 * sprites along with what TwilightLib records as selected options and commits. The arrow tests
 * step scene time to check hold-to-repeat timing and the value bounds. The result tests pass two
 * names, two bids, two side values and a tie breaker to UpdateDisplayResults and read back the
 * winner, the loser, the influence and the local side. Each test runs inside a using block, so the
 * scene is disposed at its end.
 */
using UnityEngine;
using Xunit;

public class BiddingTests
{
    /// <summary>
    /// Hint attached to the offered option; the same value must come back in the recorded
    /// selection.
    /// </summary>
    const int BidHint = 41136;

    /// <summary>
    /// Offers a single option with id 0 before the popup opens, then calls UpdateDisplay so the
    /// text fields are filled before any assertion reads them.
    /// </summary>
    static ActionPopup_Bidding OpenBid(TestScene scene)
    {
        scene.Offer((0, BidHint, "Bid"));
        ActionPopup_Bidding popup = scene.Open<ActionPopup_Bidding>(EPopups.BIDDING);
        popup.UpdateDisplay();
        return popup;
    }

    [Fact]
    public void Bid()
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_Bidding popup = OpenBid(scene);
            Assert.Equal("0", popup.m_numberText.text);
            Assert.False(popup.m_baseNodeResults.activeSelf);

            // Tap up gives 1, a 0.5 s hold stays under the repeat delay and gives 2, another tap
            // gives 3 and a tap down gives 2; the 2 s step comes after release, so no repeat adds
            // to it.
            popup.OnUpArrowPress();
            popup.OnArrowRelease();
            popup.OnUpArrowPress();
            scene.Step(0.5f);
            popup.OnArrowRelease();
            popup.OnUpArrowPress();
            popup.OnArrowRelease();
            popup.OnDownArrowPress();
            popup.OnArrowRelease();
            scene.Step(2.0f);
            Assert.Equal("2", popup.m_numberText.text);
            Assert.True(popup.m_soundSelect.isPlaying);

            // With the USA toggle on, a displayed bid of 2 is recorded as data 3; the USSR test
            // below records a bid of 0 as -1.
            popup.m_toggleUSA.isOn = true;
            popup.OnActionButtonCheck();
            Assert.Equal(((ushort)0, (ushort)BidHint, 3u), Assert.Single(TwilightLib.SelectedOptions));
            Assert.Equal(1, TwilightLib.CommitCount);
            // Confirming commits once, deactivates the popup and leaves the check button hidden.
            Assert.False(popup.gameObject.activeSelf);
            Assert.False(scene.Shown(popup, "m_ActionButton_Check"));
        }
    }

    [Fact]
    public void HoldingRepeatsAfterOneSecondThenEveryTenthUpToFifty()
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_Bidding popup = OpenBid(scene);
            popup.OnUpArrowPress();
            scene.Step(0.9f);
            Assert.Equal("1", popup.m_numberText.text);
            scene.Step(0.1f);
            Assert.Equal("2", popup.m_numberText.text);
            scene.Step(0.3f);
            Assert.Equal("5", popup.m_numberText.text);
            scene.Step(6.0f);
            Assert.Equal("50", popup.m_numberText.text);

            popup.OnArrowRelease();
            popup.OnDownArrowPress();
            scene.Step(1.2f);
            Assert.Equal("46", popup.m_numberText.text);
        }
    }

    [Fact]
    public void DownPressAtZeroKeepsZeroAndUSSRBidIsNegated()
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_Bidding popup = OpenBid(scene);
            popup.OnDownArrowPress();
            popup.OnArrowRelease();
            Assert.Equal("0", popup.m_numberText.text);
            popup.m_toggleUSA.isOn = false;
            popup.OnActionButtonCheck();
            Assert.Equal(unchecked((uint)-1), Assert.Single(TwilightLib.SelectedOptions).data);
        }
    }

    [Fact]
    public void BidResults()
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_Bidding popup = OpenBid(scene);
            popup.UpdateDisplayResults("Nikita", "Jack", 3, 2, (int)Side.USSR, (int)Side.USSR, 0);
            Assert.False(popup.m_baseNodeAction.activeSelf);
            Assert.Equal("Nikita", popup.m_player1Name.text);
            Assert.Equal("3", popup.m_player1Bid.text);
            Assert.Same(popup.m_spriteUSSR, popup.m_player2SideImage.sprite);
            Assert.Equal("Nikita", popup.m_winnerName.text);
            Assert.Equal("Jack", popup.m_loserName.text);
            Assert.Equal("3", popup.m_loserInfluence.text);
            Assert.Equal("USSR", popup.m_localPlayerSideText.text);
            Assert.Same(popup.m_spriteUSSR, popup.m_localPlayerSideImage.sprite);

            // Confirming in results mode records no option but still closes the popup.
            popup.OnActionButtonCheck();
            Assert.Empty(TwilightLib.SelectedOptions);
            Assert.False(popup.gameObject.activeSelf);
        }
    }

    [Theory]
    [InlineData(1, "Jack", "USA")]
    [InlineData(0, "Nikita", "USSR")]
    public void TieGoesByTieBreaker(int tieBreaker, string winner, string localSide)
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_Bidding popup = OpenBid(scene);
            popup.UpdateDisplayResults("Nikita", "Jack", 3, 3, (int)Side.USSR, (int)Side.USSR, tieBreaker);
            Assert.Equal("3", popup.m_player1Bid.text);
            Assert.Equal(winner, popup.m_winnerName.text);
            Assert.Equal("3", popup.m_loserInfluence.text);
            Assert.Equal(localSide, popup.m_localPlayerSideText.text);
        }
    }

    [Theory]
    [InlineData(EPlayer.US, 3, 2, Side.USSR, Side.USSR, "USA")]
    [InlineData(EPlayer.US, 2, 3, Side.USSR, Side.USSR, "USSR")]
    [InlineData(EPlayer.US, 2, 3, Side.USSR, Side.USA, "USA")]
    [InlineData(EPlayer.USSR, 2, 3, Side.USA, Side.USSR, "USA")]
    public void LocalSideComesFromLocalPlayersInfo(EPlayer local, int bid1, int bid2, Side side1, Side side2, string localSide)
    {
        using (TestScene scene = new TestScene(local))
        {
            ActionPopup_Bidding popup = OpenBid(scene);
            popup.UpdateDisplayResults("Nikita", "Jack", bid1, bid2, (int)side1, (int)side2, 0);
            Assert.Equal(localSide, popup.m_localPlayerSideText.text);
        }
    }

    [Fact]
    public void LocalNameMatchingNeitherPlayerShowsUSA()
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_Bidding popup = OpenBid(scene);
            popup.UpdateDisplayResults("Boris", "Ron", 4, 1, (int)Side.USSR, (int)Side.USA, 0);
            Assert.Equal("0", popup.m_loserInfluence.text);
            Assert.Equal("USA", popup.m_localPlayerSideText.text);
            Assert.Same(popup.m_spriteUSA, popup.m_localPlayerSideImage.sprite);
        }
    }
}
