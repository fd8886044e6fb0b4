using UnityEngine;
using Xunit;

public class CoupTests
{
    const int Iran = 29;

    static GameData.PlayerCoupCountryState Coup(int die)
    {
        return new GameData.PlayerCoupCountryState
        {
            coup_player_index = TestScene.USA, coup_phasing_player = TestScene.USA, coup_source_card_id = 126,
            coup_operations_points = 3, coup_operations_adjust_id = new int[8], coup_country_stability = 2,
            coup_country_before_influence_ussr = 2, coup_stability_target = 4, coup_gain_military_ops = 3,
            coup_die_result = die, coup_current_defcon = 3, coup_degrade_defcon = 1
        };
    }

    [Fact]
    public void Coup_ShowsPreviewThenRollsAndShowsResult()
    {
        using (TestScene scene = new TestScene(EPlayer.US))
        {
            TwilightLib.Put(Coup(0), TestScene.USA, Iran);
            TwilightLib.Put(3, TestScene.USA);
            scene.Offer((Iran, 0, "Iran"));
            ActionPopup_Coup popup = scene.Open<ActionPopup_Coup>(EPopups.COUP);
            popup.UpdateDisplay(TestScene.USA, Iran, 0);

            Assert.Equal("M I L I T A R Y  C O U P  I N  I R A N ", popup.m_titleText.text);
            Assert.Equal("DEFCON Status\nwill degrade to 2!", popup.m_defconText.text);
            Assert.True(popup.m_rolls[5].m_USA.activeSelf);
            Assert.Equal("3", popup.m_rolls[5].m_amountText.text);
            Assert.True(scene.Played(SoundEffects.Coup));

            popup.OnActionButtonRoll();
            Assert.Equal(Iran, TwilightLib.SelectedOptions[0].selectionID);
            Assert.False(popup.gameObject.activeSelf);

            TwilightLib.Put(Coup(4), TestScene.USA, Iran);
            scene.Open<ActionPopup_Coup>(EPopups.COUP).UpdateDisplay(TestScene.USA, Iran, 4);
            Assert.Equal("SUCCESS!", scene.Text(popup, "m_DisplayResultMessageText"));
            Country after = scene.Part(popup, "m_DisplayResultCountryLocator/Country_Iran").GetComponent<Country>();
            Assert.Equal(0, after.m_InfluenceUSSR);
            Assert.Equal(1, after.m_InfluenceUSA);
        }
    }
}
