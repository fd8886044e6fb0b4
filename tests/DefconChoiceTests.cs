/*
 * Tests the DEFCON choice popup and the die roll popup. OpenDefcon offers one option, opens the
 * popup, calls UpdateDisplay with 40, a result and the game, and then attaches the offered hint to
 * button 2. With result -1 the popup is in choosing mode: pressing a button that has a hint
 * selects it and reveals Check. With a non-negative result it only confirms. The die roll tests
 * call DisplaySingle and DisplayDouble and check die sprites, colors and message visibility.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DefconChoiceTests
{
    const int Defcon3 = 41202;

    static ActionPopup_Defcon OpenDefcon(TestScene scene, int result)
    {
        scene.Offer((0, Defcon3, "DEFCON 3"));
        ActionPopup_Defcon popup = scene.Open<ActionPopup_Defcon>(EPopups.DEFCON);
        popup.UpdateDisplay(40, result, scene.Game);
        // The hint is attached after UpdateDisplay, so only button 2 becomes selectable.
        popup.SetDefconButtonHint(2, Defcon3);
        return popup;
    }

    [Fact]
    public void DefconChoice()
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_Defcon popup = OpenDefcon(scene, -1);
            Assert.False(popup.m_USA_Display.activeSelf);
            Assert.True(scene.Played(SoundEffects.OpenTray));
            Assert.False(scene.Shown(popup, "m_ActionButton_Check"));
            // The card placed under the card locator is face up, and the hinted button uses the
            // active color with no selection mark.
            TwilightCard card = scene.Part(popup, "m_cardLocator/Card_140").GetComponent<TwilightCard>();
            Assert.False(card.m_bFacedown);
            Assert.Equal(popup.m_colorActive, popup.m_defconButtons[2].Base.color);
            Assert.False(popup.m_defconButtons[2].Selected.activeSelf);

            // Selecting button 2 marks only that button and reveals Check.
            popup.DefconButtonPressed(2);
            Assert.True(popup.m_defconButtons[2].Selected.activeSelf);
            Assert.False(popup.m_defconButtons[1].Selected.activeSelf);
            Assert.True(scene.Shown(popup, "m_ActionButton_Check"));

            // Check records the hint, removes the card, resets button 2 to inactive and
            // unselected, and the popup is inactive after 1.2 s.
            popup.OnActionButtonCheck();
            Assert.Equal(Defcon3, Assert.Single(TwilightLib.SelectedOptions).selectionHint);
            Assert.Null(scene.Part(popup, "m_cardLocator/Card_140"));
            Assert.Equal(popup.m_colorInactive, popup.m_defconButtons[2].Base.color);
            Assert.False(popup.m_defconButtons[2].Selected.activeSelf);
            scene.Step(1.2f);
            Assert.False(popup.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ResultModeOnlyConfirms()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            // A non-negative result records nothing on Check even after a button press, and clears
            // the animator's IsOpen flag.
            ActionPopup_Defcon popup = OpenDefcon(scene, 3);
            Assert.False(popup.m_USSR_Display.activeSelf);
            popup.DefconButtonPressed(2);
            popup.OnActionButtonCheck();
            Assert.Empty(TwilightLib.SelectedOptions);
            Assert.False(popup.m_animator.GetBool("IsOpen"));
        }
    }

    [Fact]
    public void PressOnZeroHintButtonIsIgnored()
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_Defcon popup = OpenDefcon(scene, -1);
            // Button 0 has no hint, so pressing it neither reveals Check nor clears the selection
            // on button 2.
            popup.DefconButtonPressed(0);
            Assert.False(scene.Shown(popup, "m_ActionButton_Check"));
            popup.DefconButtonPressed(2);
            popup.DefconButtonPressed(0);
            Assert.False(popup.m_defconButtons[0].Selected.activeSelf);
            Assert.True(popup.m_defconButtons[2].Selected.activeSelf);
            popup.OnActionButtonCheck();
            Assert.Equal(Defcon3, Assert.Single(TwilightLib.SelectedOptions).selectionHint);
        }
    }

    [Fact]
    public void DieRollDisplay()
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_DieRoll popup = scene.Open<ActionPopup_DieRoll>(EPopups.DIE_ROLL);
            // Roll 5 maps to sprite index 4; false gives the red color.
            popup.DisplaySingle(5, false, "Success");
            Assert.True(popup.gameObject.activeSelf);
            Image center = popup.m_centerDie.GetComponent<Image>();
            Assert.False(popup.m_blueDie.activeSelf);
            Assert.Same(popup.m_dieSprites[4], center.sprite);
            Assert.Equal(popup.m_colorRed, center.color);
            Assert.Equal("Success", popup.m_message.text);

            // A double roll hides the center die, shows blue 3 and red 6, and an empty message
            // hides the message object.
            popup.DisplayDouble(3, 6, "");
            Assert.False(popup.m_centerDie.activeSelf);
            Assert.True(popup.m_blueDie.activeSelf);
            Assert.Same(popup.m_dieSprites[2], popup.m_blueDie.GetComponent<Image>().sprite);
            Assert.Same(popup.m_dieSprites[5], popup.m_redDie.GetComponent<Image>().sprite);
            Assert.False(popup.m_messageObj.activeSelf);
        }
    }

    [Fact]
    public void RollZeroKeepsDieAndEmptyMessageHides()
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_DieRoll popup = scene.Open<ActionPopup_DieRoll>(EPopups.DIE_ROLL);
            popup.DisplaySingle(2, true, "Roll");
            // Roll 0 leaves the sprite and the blue color from the previous call untouched, and
            // the empty message still hides.
            popup.DisplaySingle(0, false, "");
            Image center = popup.m_centerDie.GetComponent<Image>();
            Assert.Same(popup.m_dieSprites[1], center.sprite);
            Assert.Equal(popup.m_colorBlue, center.color);
            Assert.False(popup.m_messageObj.activeSelf);

            popup.DisplayDouble(4, 1, "Roll");
            // Values 0 and 7 in a double roll leave both dice on their previous sprites, 4 and 1.
            popup.DisplayDouble(0, 7, "Roll");
            Assert.Same(popup.m_dieSprites[3], popup.m_blueDie.GetComponent<Image>().sprite);
            Assert.Same(popup.m_dieSprites[0], popup.m_redDie.GetComponent<Image>().sprite);
        }
    }
}
