/*
 * Covers the crisis popup and the crisis result panel. Helpers fetch card objects by instance id,
 * store a CrisisCardResolutionState through TwilightLib.Put and find locators by scene path.
 * RebuildPopup reads the stored state and places the matching cards under the popup's locators.
 * Opening the popup registers its locators with the animation manager and its statecraft drag
 * target with the drag manager, and setting the popup to NONE clears that target. The result panel
 * tests fill numbered slots with a card number and a roll, then check the sprites chosen, the
 * value text and what pressing a slot shows.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CrisisTests
{
    /// <summary>
    /// Looks up the card object for an instance id through the game's TwilightCardManager.
    /// </summary>
    static GameObject Deal(TestScene scene, int instanceID)
    {
        return scene.Game.GetComponent<TwilightCardManager>().GetCardFromInstanceID(instanceID, true);
    }

    /// <summary>
    /// Stores which crisis and statecraft card instances are in play and whether the statecraft
    /// cards are revealed; RebuildPopup reads this back.
    /// </summary>
    static void Put(int crisis, int ussr, int usa, int revealed)
    {
        TwilightLib.Put(new GameData.CrisisCardResolutionState { crisis_card_instance_id = crisis, statecraft_card_ussr = ussr, statecraft_card_usa = usa, statecraft_cards_revealed = revealed });
    }

    static TwilightAnimationLocator At(string field)
    {
        return GameObject.Find("/PopupManager/ActionPopup_Crisis/" + field).GetComponent<TwilightAnimationLocator>();
    }

    /// <summary>
    /// Locator registered in the animation manager under a parent key and an index.
    /// </summary>
    static AnimationLocator Registered(TestScene scene, int parent, int index)
    {
        return scene.Game.GetAnimationManager().m_AnimationLocators[parent][index];
    }

    /// <summary>
    /// Slot displays are found by appending the index to a fixed name under the panel.
    /// </summary>
    static CrisisCardResultDisplay Slot(int index)
    {
        return GameObject.Find("/CrisisPanel/m_CrisisCardResultDisplays" + index).GetComponent<CrisisCardResultDisplay>();
    }

    [Fact]
    public void CrisisResolution()
    {
        using (TestScene scene = new TestScene())
        {
            GameObject crisis = Deal(scene, 243);
            GameObject ussrCard = Deal(scene, 247);
            GameObject usaCard = Deal(scene, 248);
            Put(243, 247, 248, 0);
            ActionPopup_Crisis popup = scene.Open<ActionPopup_Crisis>(EPopups.CRISIS);
            // Before any result is shown the popup does not block game updates.
            Assert.False(scene.Shown(popup, "m_ResultDisplay"));
            Assert.False(popup.BlockGameUpdate());
            popup.RebuildPopup();
            Assert.True(crisis.activeSelf);
            Assert.Same(At("m_CrisisCardLocator").transform, crisis.transform.parent);
            Assert.Same(At("m_StatecraftLocatorUS").transform, usaCard.transform.parent);
            // The US card sits under the US statecraft locator, which is hidden from the local
            // player, so it stays face down until the state is stored again with revealed set to
            // 1.
            Assert.False(At("m_StatecraftLocatorUS").m_bVisibleToLocalPlayer);
            Assert.False(ussrCard.GetComponent<TwilightCard>().m_bFacedown);
            Assert.True(usaCard.GetComponent<TwilightCard>().m_bFacedown);
            Put(243, 247, 248, 1);
            popup.RebuildPopup();
            Assert.False(usaCard.GetComponent<TwilightCard>().m_bFacedown);

            // Modifiers show their signed value, so -1 is displayed as "-1".
            popup.DisplayModifierUSSR(true, 2);
            popup.DisplayModifierUS(false, -1);
            Assert.True(scene.Shown(popup, "m_ModifierDisplayUSSR"));
            Assert.Equal("2", scene.Text(popup, "m_ModifierTextUSSR"));
            Assert.Equal("-1", scene.Text(popup, "m_ModifierTextUS"));

            // Die 4 maps to sprite index 3, and the result value 6 is also written onto the crisis
            // card; game updates are blocked until Check is pressed.
            popup.DisplayCrisisCardResult(4, 6);
            Assert.Same(popup.m_dieSprites[3], scene.Part(popup, "m_ResultDie").GetComponent<Image>().sprite);
            Assert.Equal("6", scene.Text(popup, "m_ResultValue"));
            Assert.Equal(6, crisis.GetComponent<TwilightCard>().m_CrisisCardResult);
            Assert.True(popup.BlockGameUpdate());

            popup.OnActionButtonCheck();
            Assert.False(scene.Shown(popup, "m_ResultDisplay"));
            Assert.False(popup.BlockGameUpdate());
            // Die 0 hides the die image but still shows the value.
            popup.DisplayCrisisCardResult(0, 3);
            Assert.False(scene.Shown(popup, "m_ResultDie"));
            Assert.Equal("3", scene.Text(popup, "m_ResultValue"));
        }
    }

    [Theory]
    [InlineData(EPlayer.USSR, "USSR", "US")]
    [InlineData(EPlayer.US, "US", "USSR")]
    public void ActivateRegistersLocatorsByLocalSide(EPlayer local, string mine, string theirs)
    {
        using (TestScene scene = new TestScene(local))
        {
            // The opponent's id is the sum of both side ids minus the local one, which picks the
            // other side whichever numbering the two constants use.
            int me = local == EPlayer.US ? TestScene.USA : TestScene.USSR;
            int them = TestScene.USA + TestScene.USSR - me;
            ActionPopup_Crisis popup = scene.Open<ActionPopup_Crisis>(EPopups.CRISIS);
            // Locators are registered by side under keys 13 and 14 and the crisis locator under
            // key 15 index 0; the opponent's statecraft locator is hidden from the local player.
            Assert.Same(At("m_StatecraftLocator" + mine), Registered(scene, 13, me));
            Assert.Same(At("m_StatecraftLocator" + theirs), Registered(scene, 13, them));
            Assert.Same(At("m_DiscardLocator" + mine), Registered(scene, 14, me));
            Assert.Same(At("m_DiscardLocator" + theirs), Registered(scene, 14, them));
            Assert.Same(At("m_CrisisCardLocator"), Registered(scene, 15, 0));
            Assert.False(At("m_StatecraftLocator" + theirs).m_bVisibleToLocalPlayer);
            DragManager drag = scene.Game.GetDragManager();
            Assert.Same(scene.Part(popup, "m_StatecraftTarget" + mine).GetComponent<DragTargetZone>(), drag.m_DragTargetZones[12]);

            // Closing all popups clears drag target zone 12, which held the local statecraft
            // target.
            scene.Popups.SetPopup(EPopups.NONE);
            Assert.Null(drag.m_DragTargetZones[12]);
        }
    }

    [Fact]
    public void RebuildReplacesCrisisCardAndRevealsOpponent()
    {
        using (TestScene scene = new TestScene())
        {
            GameObject first = Deal(scene, 243);
            GameObject second = Deal(scene, 244);
            Put(243, 0, 0, 0);
            ActionPopup_Crisis popup = scene.Open<ActionPopup_Crisis>(EPopups.CRISIS);
            popup.RebuildPopup();
            // A new crisis id deactivates the previous crisis card and reparents the new one, and
            // revealed 1 makes the US statecraft locator visible.
            Put(244, 0, 0, 1);
            popup.RebuildPopup();
            Assert.False(first.activeSelf);
            Assert.Same(At("m_CrisisCardLocator").transform, second.transform.parent);
            Assert.True(At("m_StatecraftLocatorUS").m_bVisibleToLocalPlayer);
            // Crisis id 0 deactivates the current crisis card without placing another.
            Put(0, 0, 0, 1);
            popup.RebuildPopup();
            Assert.False(second.activeSelf);
        }
    }

    [Fact]
    public void HideAndRestoreGoThroughPopupManager()
    {
        using (TestScene scene = new TestScene())
        {
            ActionPopup_Crisis popup = scene.Open<ActionPopup_Crisis>(EPopups.CRISIS);
            // Hiding sets the animator's IsHidden flag and shows the button spacer; unhiding
            // reverses both.
            popup.SetHideValue(true);
            Assert.True(popup.GetIsHidden());
            Assert.True(popup.m_animator.GetBool("IsHidden"));
            Assert.True(scene.Shown(popup, "m_buttonSpacer"));
            popup.SetHideValue(false);
            Assert.False(popup.GetIsHidden());
            Assert.False(scene.Shown(popup, "m_buttonSpacer"));

            popup.SetHideValue(true);
            // Closing through the popup manager clears the hidden state; after 1.2 s the popup is
            // inactive, and further hide calls no longer take effect.
            scene.Popups.SetPopup(EPopups.NONE);
            Assert.False(popup.GetIsHidden());
            scene.Step(1.2f);
            Assert.False(popup.gameObject.activeSelf);
            popup.SetHideValue(true);
            Assert.False(popup.GetIsHidden());
        }
    }

    [Fact]
    public void RebuildWithoutStateKeepsCardsAndRegistersLocators()
    {
        using (TestScene scene = new TestScene())
        {
            GameObject crisis = Deal(scene, 243);
            ActionPopup_Crisis popup = scene.Open<ActionPopup_Crisis>(EPopups.CRISIS);
            // No resolution state is stored here; the card comes from SetResolveCrisisCard
            // instead.
            popup.SetResolveCrisisCard(crisis.GetComponent<TwilightCard>());
            // Clearing the locator table first shows that RebuildPopup registers the crisis
            // locator itself.
            scene.Game.GetAnimationManager().m_AnimationLocators.Clear();
            popup.RebuildPopup();
            Assert.True(crisis.activeSelf);
            Assert.Same(At("m_CrisisCardLocator").transform, crisis.transform.parent);
            Assert.Same(At("m_CrisisCardLocator"), Registered(scene, 15, 0));
        }
    }

    [Fact]
    public void CrisisResultSlots()
    {
        using (TestScene scene = new TestScene())
        {
            CrisisCardResultPanel panel = Scene.Create<CrisisCardResultPanel>("CrisisPanel");
            GameObject card = Deal(scene, 242);
            // Slot numbers passed in are one-based: slot 1 fills display 0. Card number 142 with
            // roll 4 picks base sprite 2 and icon 1.
            panel.SetCrisisCardResult(1, 142, 4);
            CrisisCardResultDisplay slot = Slot(0);
            Assert.Equal(4, slot.m_CrisisCardResult);
            Assert.Equal("m_CrisisCardResultBaseSprites2", slot.m_ResultBaseImage.sprite.name);
            Assert.Equal("m_CrisisCardSprites1", slot.m_CardIconImage.sprite.name);
            Assert.Equal("4", slot.m_ResultValue.text);

            // Pressing slot 1 activates its card, parents it under the slot's locator and
            // magnifies it.
            panel.OnCrisisCardResultDisplayPressed(1);
            Assert.True(card.activeSelf);
            Assert.Same(slot.m_CrisisCardResultLocator.transform, card.transform.parent);
            Assert.True(card.GetComponent<TwilightCard>().m_bMagnified);

            // Slot locators are registered under key 16 at the slot index plus one, so display 15
            // lands at index 16.
            panel.UpdateAnimationLocators(scene.Game.GetAnimationManager());
            Assert.Same(slot.m_CrisisCardResultLocator, Registered(scene, 16, 1));
            Assert.Same(Slot(15).m_CrisisCardResultLocator, Registered(scene, 16, 16));
        }
    }

    [Theory]
    [InlineData(141, 3, 1, 0)]
    [InlineData(144, 4, 0, 3)]
    [InlineData(141, 6, 2, 0)]
    [InlineData(146, 1, 1, 5)]
    [InlineData(143, 2, 0, 2)]
    [InlineData(146, 4, 2, 5)]
    public void BaseSpriteByFactionAndRoll(int cardNumber, int roll, int baseSprite, int icon)
    {
        using (TestScene scene = new TestScene())
        {
            Scene.Create<CrisisCardResultPanel>("CrisisPanel").SetCrisisCardResult(3, cardNumber, roll);
            Assert.Equal("m_CrisisCardResultBaseSprites" + baseSprite, Slot(2).m_ResultBaseImage.sprite.name);
            Assert.Equal("m_CrisisCardSprites" + icon, Slot(2).m_CardIconImage.sprite.name);
        }
    }

    [Fact]
    public void SlotZeroUnknownCardAndRollZeroLeaveNothingToPress()
    {
        using (TestScene scene = new TestScene())
        {
            CrisisCardResultPanel panel = Scene.Create<CrisisCardResultPanel>("CrisisPanel");
            GameObject card = Deal(scene, 242);
            // Slot 0 fills no display.
            panel.SetCrisisCardResult(0, 142, 4);
            Assert.Equal("", Slot(0).m_ResultValue.text);
            panel.SetCrisisCardResult(1, 142, 4);
            // An unknown card number on a filled slot leaves the earlier value "4" in place.
            panel.SetCrisisCardResult(1, 150, 3);
            Assert.Equal("4", Slot(0).m_ResultValue.text);
            panel.SetCrisisCardResult(2, 142, 4);
            // Roll 0 hides the slot's result base.
            panel.SetCrisisCardResult(2, 142, 0);
            Assert.False(Slot(1).m_ResultBase.activeSelf);
            // After these calls none of the presses activates the card.
            panel.OnCrisisCardResultDisplayPressed(0);
            panel.OnCrisisCardResultDisplayPressed(1);
            panel.OnCrisisCardResultDisplayPressed(2);
            Assert.False(card.activeSelf);
        }
    }
}
