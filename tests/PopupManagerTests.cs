/*
 * Tests the popup manager through scene.Popups. Opening a popup dismisses the one open before it.
 * Hiding and restoring work only on the popup that is currently open or hidden, and the manager's
 * hide and restore calls report false when there is nothing for them to do.
 */
using Xunit;

public class PopupManagerTests
{
    [Fact]
    public void PopupManager_SetPopupDismissesTheOpenPopup()
    {
        using (TestScene scene = new TestScene())
        {
            DetailsPopup_Defcon defcon = scene.Open<DetailsPopup_Defcon>(EPopups.DETAILS_DEFCON);
            Assert.True(defcon.gameObject.activeSelf);

            DetailsPopup_SpaceRace space = scene.Open<DetailsPopup_SpaceRace>(EPopups.DETAILS_SPACE_RACE);
            // Opening the space race popup deactivates the DEFCON popup and hides its check
            // button.
            Assert.False(defcon.gameObject.activeSelf);
            Assert.False(scene.Shown(defcon, "m_ActionButton_Check"));
            Assert.True(space.gameObject.activeSelf);

            scene.Popups.SetPopup(EPopups.NONE);
            Assert.False(space.gameObject.activeSelf);
        }
    }

    [Fact]
    public void PopupManager_HidesOnlyTheOpenAndRestoresOnlyTheHiddenPopup()
    {
        using (TestScene scene = new TestScene())
        {
            // scene.Popup gets the game-over popup without opening it. Since it is not the open
            // popup, hiding it has no effect.
            DetailsPopup_GameOver gameOver = scene.Popup<DetailsPopup_GameOver>(EPopups.DETAILS_GAME_OVER);
            ActionPopup_YesNo yesNo = scene.Open<ActionPopup_YesNo>(EPopups.YES_NO);

            gameOver.SetHideValue(true);
            Assert.False(gameOver.GetIsHidden());

            yesNo.SetHideValue(true);
            Assert.True(yesNo.GetIsHidden());
            Assert.True(yesNo.m_buttonSpacer.activeSelf);
            // yesNo is already hidden, so the manager refuses a second hide.
            Assert.False(scene.Popups.HideActivePopup(yesNo));
            gameOver.SetHideValue(false);
            Assert.False(gameOver.m_showButton.activeSelf);

            yesNo.SetHideValue(false);
            Assert.False(yesNo.GetIsHidden());
            Assert.False(yesNo.m_buttonSpacer.activeSelf);
            // After yesNo is unhidden, there is nothing left to restore.
            Assert.False(scene.Popups.RestoreHiddenPopup(yesNo));

            yesNo.SetHideValue(true);
            // Opening game over replaces the hidden yesNo. Restoring yesNo then fails, and game
            // over, now the open popup, can be hidden.
            scene.Open<DetailsPopup_GameOver>(EPopups.DETAILS_GAME_OVER);
            Assert.False(scene.Popups.RestoreHiddenPopup(yesNo));
            gameOver.SetHideValue(true);
            Assert.True(gameOver.GetIsHidden());
        }
    }
}
