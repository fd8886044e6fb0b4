/*
 * Opens the turn track details popup on turn 3 with stored played cards and deck counts. It then
 * checks names, turn numbers, highlights, pile counts, action round alpha values and which card
 * objects sit under each action round locator. ChangeTurnDisplay switches the view to another
 * turn's stored data, and OnActionButtonCheck closes the popup and detaches the cards it placed.
 * Card objects are found by locator path, so a missing card reads as null.
 */
using UnityEngine;
using Xunit;

public class TurnTrackTests
{
    /// <summary>
    /// Array.Resize pads each list with zeros up to nine action round slots, so only the nonzero
    /// entries are cards; for example, { 25, 0, 41 } fills USA slots 0 and 2. The data is stored
    /// under the turn number, which ChangeTurnDisplay reads.
    /// </summary>
    static void Played(int turn, int ussrRounds, int usaRounds, int[] ussr, int[] usa)
    {
        System.Array.Resize(ref ussr, 9);
        System.Array.Resize(ref usa, 9);
        TwilightLib.Put(new GameData.GameTurnPlayedCards { action_round_count_ussr = ussrRounds, action_round_count_usa = usaRounds, played_cards_ussr = ussr, played_cards_usa = usa }, turn);
    }

    /// <summary>
    /// Card objects are named with an offset of 100, so card 9 is looked up as Card_109 under the
    /// given locator. A null result means no card object exists there.
    /// </summary>
    static TwilightCard Card(TestScene scene, DetailsPopup_TurnTrack popup, string locator, int number)
    {
        GameObject card = scene.Part(popup, locator + "/Card_" + (number + 100));
        return card == null ? null : card.GetComponent<TwilightCard>();
    }

    static DetailsPopup_TurnTrack Open(TestScene scene)
    {
        scene.World.m_Turn = 3;
        Played(3, 7, 6, new[] { 9, 0, 0, 0, 0, 0, 16 }, new[] { 25, 0, 41 });
        TwilightLib.Put(new GameData.GameDeckCounts { draw_pile_count = 30, discard_pile_count = 12, removed_pile_count = 4 });
        DetailsPopup_TurnTrack popup = scene.Popup<DetailsPopup_TurnTrack>(EPopups.DETAILS_TURN_TRACK);
        // The action alpha is set on the existing popup before it is opened, so the dimmed value
        // of 0.4 is already in place when the open call fills the display.
        popup.m_actionAlpha = 0.4f;
        return scene.Open<DetailsPopup_TurnTrack>(EPopups.DETAILS_TURN_TRACK);
    }

    [Fact]
    public void TurnTrack()
    {
        using (TestScene scene = new TestScene())
        {
            DetailsPopup_TurnTrack popup = Open(scene);

            Assert.True(popup.gameObject.activeSelf);
            Assert.True(scene.Played(SoundEffects.TurnMenu));
            Assert.Equal("Nikita", popup.m_playerNameUSSR.text);
            Assert.Equal("Jack", popup.m_playerNameUSA.text);
            // Turns display as two digits, and the highlight arrays are zero-based, so turn 3
            // lights index 2.
            Assert.Equal("03", popup.m_currentTurnText.text);
            Assert.Equal("03", popup.m_viewingTurnText.text);
            Assert.True(popup.m_currentTurnHighlights[2].activeSelf);
            Assert.False(popup.m_currentTurnHighlights[3].activeSelf);
            Assert.True(popup.m_selectedTurnHighlights[2].activeSelf);
            Assert.Equal("30", popup.m_drawPileCountText.text);
            Assert.Equal("12", popup.m_discardPileCountText.text);
            Assert.Equal("4", popup.m_removedPileCountText.text);
            // USSR played 7 rounds, so its action 7 stays at full alpha and action 8 is dimmed to
            // 0.4. USA played 6, so both its actions 7 and 8 are dimmed.
            Assert.Equal(1f, popup.m_USSRAction7.alpha);
            Assert.Equal(0.4f, popup.m_USSRAction8.alpha);
            Assert.Equal(0.4f, popup.m_USAAction7.alpha);
            Assert.Equal(0.4f, popup.m_USAAction8.alpha);
            TwilightCard vietnam = Card(scene, popup, "m_cardLocatorListUSSR0", 9);
            Assert.True(vietnam.gameObject.activeSelf);
            Assert.False(vietnam.m_bFacedown);
            Assert.NotNull(Card(scene, popup, "m_cardLocatorListUSSR6", 16));
            Assert.NotNull(Card(scene, popup, "m_cardLocatorListUSA0", 25));
            Assert.NotNull(Card(scene, popup, "m_cardLocatorListUSA2", 41));

            // Turn 2 data, with 8 USSR and 7 USA rounds, is stored before switching. The current
            // turn highlight stays on turn 3 while the selected highlight moves.
            Played(2, 8, 7, new[] { 31 }, new int[0]);
            popup.ChangeTurnDisplay(2);
            Assert.Equal("02", popup.m_viewingTurnText.text);
            Assert.True(popup.m_selectedTurnHighlights[1].activeSelf);
            Assert.False(popup.m_selectedTurnHighlights[2].activeSelf);
            Assert.True(popup.m_currentTurnHighlights[2].activeSelf);
            Assert.Equal(1f, popup.m_USSRAction8.alpha);
            Assert.Equal(1f, popup.m_USAAction7.alpha);
            // Switching removes the turn 3 card objects, so cards 9 and 25 are gone and card 31
            // takes USSR slot 0.
            Assert.Null(Card(scene, popup, "m_cardLocatorListUSSR0", 9));
            Assert.Null(Card(scene, popup, "m_cardLocatorListUSA0", 25));
            TwilightCard purge = Card(scene, popup, "m_cardLocatorListUSSR0", 31);
            Assert.NotNull(purge);

            // Check hides the popup and detaches the shown card, leaving it with no parent.
            popup.OnActionButtonCheck();
            Assert.False(popup.gameObject.activeSelf);
            Assert.Null(purge.transform.parent);
            Assert.Null(Card(scene, popup, "m_cardLocatorListUSSR0", 31));
        }
    }

    [Fact]
    public void TurnTrack_TheTurnAlreadyShownDoesNothing()
    {
        using (TestScene scene = new TestScene())
        {
            DetailsPopup_TurnTrack popup = Open(scene);
            TwilightCard vietnam = Card(scene, popup, "m_cardLocatorListUSSR0", 9);
            Played(3, 8, 8, new[] { 31 }, new int[0]);

            // Asking for the turn already shown keeps the existing card objects and alpha values,
            // even though turn 3's stored data now has 8 USSR rounds and card 31.
            popup.ChangeTurnDisplay(3);

            Assert.Same(vietnam, Card(scene, popup, "m_cardLocatorListUSSR0", 9));
            Assert.Null(Card(scene, popup, "m_cardLocatorListUSSR0", 31));
            Assert.NotNull(Card(scene, popup, "m_cardLocatorListUSA0", 25));
            Assert.Equal(0.4f, popup.m_USSRAction8.alpha);
        }
    }
}
