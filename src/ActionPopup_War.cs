/*
 * Shows the war popup for one country. It reads the war state from the native TwilightLib into a
 * pinned buffer and builds a spaced title, a temporary played card, a country with its before
 * influence, the flags of countries adjusting the die, and the combined modifier. Without a die
 * result it previews failure and success dice and percentages and offers Cancel and Roll. With a
 * result it shows the die, outcome, influence, military ops and victory points and offers Check.
 * The handlers select game options and close the popup, and Reset destroys the temporary objects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;

public class ActionPopup_War : Popup_Base 
{
    /// <summary>
    /// Byte size of the pinned buffer passed to the native war-state query.
    /// </summary>
    public const int k_maxDataSize = 256;

    public GenericInfluence[] m_rolls;
    public AnimationLocator m_cardLocator;

    public GameObject m_USSR_Display;
    public GameObject m_USA_Display;

    /// <summary>
    /// Flag slots for countries that affect the roll; UpdateDisplay fills them in order and hides
    /// the unused ones.
    /// </summary>
    public CountryFlag[] m_AdjacentCountryLocators;

    public Text m_titleText;
    public Text m_modifierText;
    public Text m_rollTargetText;
    public GameObject m_centerCountryLocator;
    public GameObject m_rightCountryPreviewLocator;
    public GameObject m_rightCountryResultLocator;
    public GameObject m_rightSidePreview;
    public GameObject m_rightSideResult;
    public Text m_Preview_MilOpsText;
    public GameObject m_Preview_VP_Display_USSR;
    public Text m_Preview_VP_Text_USSR;
    public GameObject m_Preview_VP_Display_USA;
    public Text m_Preview_VP_Text_USA;
    public GameObject m_dieDisplayNeutral;
    public Sprite[] m_dieDisplaySprites;
    public Color m_dieDisplayColorUSSR;
    public Color m_dieDisplayColorUSA;
    public GameObject m_dieDisplayMessage;
    public Text m_dieDisplayMessageText;

    [SerializeField] Text m_ResultInfluenceText;
    [SerializeField] Text m_ResultMilOpsText;
    [SerializeField] GameObject m_Result_VP_Display_USSR;
    [SerializeField] Text m_Result_VP_Text_USSR;
    [SerializeField] GameObject m_Result_VP_Display_USA;
    [SerializeField] Text m_Result_VP_Text_USA;
    [SerializeField] GameObject m_ActionButton_Cancel;
    [SerializeField] GameObject m_ActionButton_Check;
    [SerializeField] GameObject m_ActionButton_Roll;
    [SerializeField] GameObject m_ActionButton_DefconWarning;

    /// <summary>
    /// Temporary objects owned by this popup: the played card and the country before and after the
    /// war; each is destroyed before being replaced and in Reset.
    /// </summary>
    private GameObject m_playedCard = null;
    private GameObject m_countryBefore = null;
    private GameObject m_countryAfter = null;

    public Text m_FailureChanceText;
    public Text m_SuccessChanceText;
    public GameObject[] m_FailureDiceLocators;
    public GameObject[] m_SuccessDiceLocators;

    /// <summary>
    /// Country index from the last UpdateDisplay, reused as an instance ID when Roll selects an
    /// option; zero means nothing is selected.
    /// </summary>
    private ushort m_SelectedWarCountry = 0;
    /// <summary>
    /// Victory points and side saved for a successful result; Check animates them once and then
    /// clears them.
    /// </summary>
    private int m_ResultVictoryPoints = 0;
    private bool m_bResultVPForUSA = false;

    /// <summary>
    /// Cached by UpdateDisplay so OnActionButtonCheck can start the victory point animation.
    /// </summary>
    private TwilightStruggle m_TS;

    public override void ActivatePopup()
    {
        // Switches the object on directly; no animator is involved in opening or closing this
        // popup.
        this.gameObject.SetActive(true);
    }

    public override void DismissPopup()
    {
        HidePopupButtons();
        Reset();

        this.gameObject.SetActive(false);
    }

    public void HidePopupButtons()
    {
        if (m_ActionButton_Cancel != null)
        {
            m_ActionButton_Cancel.SetActive(false);
        }

        if (m_ActionButton_Check != null)
        {
            m_ActionButton_Check.SetActive(false);
        }

        if (m_ActionButton_Roll != null)
        {
            m_ActionButton_Roll.SetActive(false);
        }

        if (m_ActionButton_DefconWarning != null)
        {
            m_ActionButton_DefconWarning.SetActive(false);
        }

    }

    public void ShowPopupButtons(bool bIsResult, bool bDefconWarning)
    {
        // A result offers only Check; a preview offers Cancel and Roll plus the DEFCON warning
        // when requested, and hides Check.
        if (bIsResult)
        {
            if (m_ActionButton_Check != null)
            {
                m_ActionButton_Check.SetActive(true);
            }

            if (m_ActionButton_Cancel != null)
            {
                m_ActionButton_Cancel.SetActive(false);
            }

            if (m_ActionButton_Roll != null)
            {
                m_ActionButton_Roll.SetActive(false);
            }

            if (m_ActionButton_DefconWarning != null)
            {
                m_ActionButton_DefconWarning.SetActive(false);
            }
        }
        else
        {
            if (m_ActionButton_Cancel != null)
            {
                m_ActionButton_Cancel.SetActive(true);
            }

            if (m_ActionButton_Roll != null)
            {
                m_ActionButton_Roll.SetActive(true);
            }

            if (m_ActionButton_DefconWarning != null)
            {
                m_ActionButton_DefconWarning.SetActive(bDefconWarning);

            }

            if (m_ActionButton_Check != null)
            {
                m_ActionButton_Check.SetActive(false);
            }
        }

    }

    public override void OnActionButtonCancel()
    {
        // The cancel option is selected only when it is currently selectable; the popup closes
        // either way.
        if (GameOptions.IsSelectableHint(40961))
        {
            GameOptions.SelectOptionByHint(40961);
        }
        m_PopupManager.SetPopup(EPopups.NONE);
    }

    public override void OnActionButtonCheck()
    {
        // Zero means no successful result is pending, so nothing is animated.
        if (m_ResultVictoryPoints != 0)
        {
            if (m_TS != null)
            {
                if (m_bResultVPForUSA)
                {
                    m_TS.StartAnimationVictoryPoints(m_ResultVictoryPoints, m_Result_VP_Display_USA);
                }
                else
                {
                    // USSR gains are passed negated, so a gain of 2 becomes -2; USA gains stay
                    // positive.
                    m_TS.StartAnimationVictoryPoints(-m_ResultVictoryPoints, m_Result_VP_Display_USSR);
                }
            }

            // Cleared after use so the same points are not animated again.
            m_ResultVictoryPoints = 0;
            m_bResultVPForUSA = false;
        }

        m_PopupManager.SetPopup(EPopups.NONE);
    }

    public override void OnActionButtonRoll()
    {
        // Selects the country only when an index is set and the game lists it as a selectable
        // instance; the popup closes in both cases.
        if (m_SelectedWarCountry != 0 && GameOptions.IsSelectableInstanceID(m_SelectedWarCountry))
        {
            GameOptions.SelectOptionByInstanceID(m_SelectedWarCountry);
        }
        
        m_PopupManager.SetPopup(EPopups.NONE);
    }

    public void Reset()
    {
        // Runs on every dismiss: destroys all temporary objects, then clears the selection and
        // saved victory points.
        if (m_countryBefore != null)
        {
            DestroyImmediate(m_countryBefore);
            m_countryBefore = null;
        }

        if (m_countryAfter != null)
        {
            DestroyImmediate(m_countryAfter);
            m_countryAfter = null;
        }

        ReturnCard();

        m_SelectedWarCountry = 0;
        m_ResultVictoryPoints = 0;
        m_bResultVPForUSA = false;
    }

    public void UpdateDisplay(int currentPlayerIndex, int countryDefIndex, TwilightStruggle ts)
    {
        // Without a game object nothing is read or changed, including the cached fields.
        if (ts == null)
        {
            return;
        }

        m_TS = ts;
        // Narrowed to ushort for later use as an option instance ID.
        m_SelectedWarCountry = (ushort)countryDefIndex;
        m_ResultVictoryPoints = 0;
        m_bResultVPForUSA = false;

        byte[] buffer = new byte[ActionPopup_War.k_maxDataSize];
        GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
        System.IntPtr data_ptr = handle.AddrOfPinnedObject();

        // A zero return means no war state is available; the buffer is freed and the popup keeps
        // whatever it showed before.
        int result = TwilightLib.GetGamePlayerWarCountryState(currentPlayerIndex, countryDefIndex, data_ptr, ActionPopup_War.k_maxDataSize);
        if (result == 0)
        {
            handle.Free();
            return;
        }

        GameData.PlayerWarCountryState warCountryData = (GameData.PlayerWarCountryState)Marshal.PtrToStructure(data_ptr, typeof(GameData.PlayerWarCountryState));
        // The side comes from the war's player index in the returned data, not from
        // currentPlayerIndex.
        bool bIsUSA = ts.m_GameWorld.GetSuperpowerFromPlayerID(warCountryData.war_player_index) == EPlayer.US;

        // The DEFCON warning is requested when the pending level is 1 or lower; in result mode
        // ShowPopupButtons hides it anyway.
        int nextTurnDEFCON = TwilightLib.GetPendingDefconLevel(currentPlayerIndex);
        ShowPopupButtons(warCountryData.war_die_result != 0, (nextTurnDEFCON <= 1));
        

        string country_name = Country.GetCountryDisplayName(countryDefIndex);
        country_name = country_name.ToUpper();
        string delim = " ";
        int titleCount = country_name.Length;
        // Inserts a space after every original character, so "ABCD" becomes "A B C D " and the
        // title reads "W A R   I N   A B C D ".
        for (int i = 0; i < titleCount; ++i)
        {
            country_name = country_name.Insert((2 * i + 1), delim);
        }

        m_titleText.text = "W A R   I N   " + country_name;


        TwilightCardManager card_mgr = ts.gameObject.GetComponent<TwilightCardManager>();
        // Any previous card is destroyed before a new temporary card is created from the source
        // card ID.
        ReturnCard();
        m_playedCard = card_mgr.CreateTemporaryCard(warCountryData.war_source_card_id);
        TwilightCard card_obj = m_playedCard.GetComponent<TwilightCard>();
        card_obj.MakeFacedown(false);

        if (m_cardLocator != null)
        {
            m_cardLocator.PlaceAnimateObject(m_playedCard.GetComponent<AnimateObject>(), true, false, false);
        }
        m_playedCard.SetActive(true);

        if (m_countryBefore != null)
        {
            DestroyImmediate(m_countryBefore);
        }

        // CreateTemporaryCountry may return null, in which case no before-state country is placed.
        m_countryBefore = Country.CreateTemporaryCountry(countryDefIndex);
        if (m_countryBefore != null)
        {
            Country country = m_countryBefore.GetComponent<Country>();
            if (country != null)
            {
                country.SetInfluence(warCountryData.war_country_before_influence_ussr, warCountryData.war_country_before_influence_usa);
            }

            m_countryBefore.transform.SetParent(m_centerCountryLocator.transform, false);
            m_countryBefore.transform.localPosition = Vector3.zero;
        }


        TempCountryManager tcm = GameObject.Find("/TempCountryManager").GetComponent<TempCountryManager>();
        // Slots are filled in order: the war country's flag when opponent control adjusts the die,
        // then country index 87 when its adjustment applies, then adjacent controlled countries.
        int locatorIndex = 0;

        if (warCountryData.war_die_adjust_opponent_control != 0 && locatorIndex < m_AdjacentCountryLocators.Length)
        {
            m_AdjacentCountryLocators[locatorIndex].flagImage.gameObject.SetActive(true);

            country_name = Country.GetCountryDisplayName(warCountryData.war_country_id);
            m_AdjacentCountryLocators[locatorIndex].flagImage.sprite = tcm.GetFlag(country_name);
            m_AdjacentCountryLocators[locatorIndex].tooltip.m_tooltipText = country_name;
            ++locatorIndex;
        }

        if (warCountryData.war_die_adjust_chinese_civil_war != 0 && locatorIndex < m_AdjacentCountryLocators.Length)
        {
            m_AdjacentCountryLocators[locatorIndex].flagImage.gameObject.SetActive(true);

            country_name = Country.GetCountryDisplayName(87);
            m_AdjacentCountryLocators[locatorIndex].flagImage.sprite = tcm.GetFlag(country_name);
            m_AdjacentCountryLocators[locatorIndex].tooltip.m_tooltipText = country_name;
            ++locatorIndex;
        }

        int warCountryIndex = 0;
        // Each remaining slot takes the next adjacent entry; entries past
        // war_adjacent_control_count or equal to zero hide their slot, so every slot is set on
        // each call and no stale flag remains.
        while (locatorIndex < m_AdjacentCountryLocators.Length)
        {
            if (warCountryIndex >= warCountryData.war_adjacent_control_count || warCountryData.war_adjacent_control[warCountryIndex] == 0)
            {
                m_AdjacentCountryLocators[locatorIndex].flagImage.gameObject.SetActive(false);
            }
            else
            {
                m_AdjacentCountryLocators[locatorIndex].flagImage.gameObject.SetActive(true);

                country_name = Country.GetCountryDisplayName(warCountryData.war_adjacent_control[warCountryIndex]);
                m_AdjacentCountryLocators[locatorIndex].flagImage.sprite = tcm.GetFlag(country_name);
                m_AdjacentCountryLocators[locatorIndex].tooltip.m_tooltipText = country_name;
            }

            ++locatorIndex;
            ++warCountryIndex;
        }


        // The three adjustments are summed; for example +1, +2 and 0 give 3, shown as "+3", while
        // zero and negative totals such as -1 are shown as they are.
        int combinedRollModifier = warCountryData.war_die_adjust_opponent_control + warCountryData.war_die_adjust_adjacent_control + warCountryData.war_die_adjust_chinese_civil_war;
        if (combinedRollModifier <= 0)
        {
            m_modifierText.text = combinedRollModifier.ToString();
        }
        else
        {
            m_modifierText.text = "+" + combinedRollModifier.ToString();            //Add "+" to display if its positive
        }
        

        m_rollTargetText.text = warCountryData.war_success_roll_target.ToString();

        // The war card sound plays for a preview and for a result of a war by the other side; a
        // result of the local player's war plays only the success or failure sound below.
        if (warCountryData.war_die_result == 0 ||
            ts.m_GameWorld.GetSuperpowerFromPlayerID(warCountryData.war_player_index) != GameWorld.m_LocalPlayerSuperpower)
        {
            ts.m_musicHandler.PlaySoundEffect(SoundEffects.WarCard);
        }

        
        if (warCountryData.war_die_result != 0)     //result
        {
            m_rightSidePreview.SetActive(false);
            m_rightSideResult.SetActive(true);

            // Success means die plus modifier reaches the target: a die of 4 with +1 against a
            // target of 5 gives 5, a success.
            bool bSuccess = (warCountryData.war_die_result + combinedRollModifier) >= warCountryData.war_success_roll_target;
            string message = (bSuccess ? "SUCCESS!" : "FAILURE...");
            ts.m_musicHandler.PlaySoundEffect(bSuccess ? SoundEffects.WarSuccess : SoundEffects.WarFailure);

            Colorize(bIsUSA);

            m_dieDisplayNeutral.SetActive(true);

            // Only faces 1 to 6 have sprites, indexed from 0, so a 6 uses m_dieDisplaySprites[5].
            if (warCountryData.war_die_result >= 1 && warCountryData.war_die_result <= 6)
            {
                Image dieImage = m_dieDisplayNeutral.GetComponent<Image>();
                dieImage.color = bIsUSA ? m_dieDisplayColorUSA : m_dieDisplayColorUSSR;
                dieImage.sprite = m_dieDisplaySprites[warCountryData.war_die_result - 1];
            }

            m_dieDisplayMessageText.text = message;
            m_dieDisplayMessage.SetActive(message.Length > 0);


            if (m_ResultInfluenceText != null)
            {
                // On success the value shown is the opponent's influence before the war, for
                // example the USSR figure when the USA rolled; on failure it is 0.
                if (bSuccess)
                {
                    m_ResultInfluenceText.text = bIsUSA ? warCountryData.war_country_before_influence_ussr.ToString() : warCountryData.war_country_before_influence_usa.ToString();
                }
                else
                {
                    m_ResultInfluenceText.text = "0";
                }
            }


            if (m_ResultMilOpsText != null)
            {
                m_ResultMilOpsText.text = warCountryData.war_military_ops_gain.ToString();
            }


            // After a failure both victory point displays are hidden and m_ResultVictoryPoints
            // stays 0, so Check animates nothing.
            if (!bSuccess)
            {
                if (m_Result_VP_Display_USSR != null)
                {
                    m_Result_VP_Display_USSR.SetActive(false);
                }

                if (m_Result_VP_Display_USA != null)
                {
                    m_Result_VP_Display_USA.SetActive(false);
                }

            }
            else if (bIsUSA)
            {
                if (m_Result_VP_Display_USSR != null)
                {
                    m_Result_VP_Display_USSR.SetActive(false);
                }

                if (m_Result_VP_Display_USA != null)
                {
                    m_Result_VP_Display_USA.SetActive(true);
                }

                if (m_Result_VP_Text_USA != null)
                {
                    // "D2" pads to two digits, so a gain of 2 shows as "02".
                    m_Result_VP_Text_USA.text = warCountryData.war_victory_point_gain.ToString("D2");
                }

                // Saved for OnActionButtonCheck to animate on the USA display.
                m_ResultVictoryPoints = warCountryData.war_victory_point_gain;
                m_bResultVPForUSA = true;
            }
            else
            {
                if (m_Result_VP_Display_USA != null)
                {
                    m_Result_VP_Display_USA.SetActive(false);
                }

                if (m_Result_VP_Display_USSR != null)
                {
                    m_Result_VP_Display_USSR.SetActive(true);
                }

                if (m_Result_VP_Text_USSR != null)
                {
                    m_Result_VP_Text_USSR.text = warCountryData.war_victory_point_gain.ToString("D2");
                }

                // Saved for OnActionButtonCheck, which negates it for the USSR display.
                m_ResultVictoryPoints = warCountryData.war_victory_point_gain;
                m_bResultVPForUSA = false;
            }


            if (m_countryAfter != null)
            {
                DestroyImmediate(m_countryAfter);
            }


            // The after-state country uses the after-influence fields and sits in the result
            // locator.
            m_countryAfter = Country.CreateTemporaryCountry(countryDefIndex);
            if (m_countryAfter != null)
            {
                Country country = m_countryAfter.GetComponent<Country>();
                if (country != null)
                {
                    country.SetInfluence(warCountryData.war_country_after_influence_ussr, warCountryData.war_country_after_influence_usa);
                }

                m_countryAfter.transform.SetParent(m_rightCountryResultLocator.transform, false);
                m_countryAfter.transform.localPosition = Vector3.zero;
            }
        }
        else    //preview
        {
            m_rightSidePreview.SetActive(true);
            m_rightSideResult.SetActive(false);

            // The effective target subtracts the modifier: a target of 4 with +1 gives 3, so faces
            // 1 and 2 fail.
            int target_num = warCountryData.war_success_roll_target;
            target_num -= combinedRollModifier;

            int diceIndex = 1;
            // Failure dice are shown for faces 1 up to target_num - 1 and hidden for the rest;
            // both loops stop at the array length, so the index never runs past it.
            for (; diceIndex < target_num && diceIndex <= m_FailureDiceLocators.Length; ++diceIndex)
            {
                if (m_FailureDiceLocators[diceIndex-1] != null)
                {
                    m_FailureDiceLocators[diceIndex-1].SetActive(true);
                }
            }

            for (; diceIndex <= m_FailureDiceLocators.Length; ++diceIndex)
            {
                if (m_FailureDiceLocators[diceIndex - 1] != null)
                {
                    m_FailureDiceLocators[diceIndex-1].SetActive(false);
                }
            }

            // Integer division truncates: target_num 3 gives 200 / 6 = 33, and results above 100
            // are capped at 100.
            int failure_percentage = (target_num - 1) * 100 / 6;
            if (failure_percentage > 100)
            {
                failure_percentage = 100;
            }
            m_FailureChanceText.text = failure_percentage.ToString() + "%";


            diceIndex = 1;
            // Success dice mirror the failure dice: faces below target_num are hidden and faces
            // from target_num upwards are shown.
            for (; diceIndex < target_num && diceIndex <= m_SuccessDiceLocators.Length; ++diceIndex)
            {
                if (m_SuccessDiceLocators[diceIndex-1] != null)
                {
                    m_SuccessDiceLocators[diceIndex-1].SetActive(false);
                }
            }

            for (; diceIndex <= m_SuccessDiceLocators.Length; ++diceIndex)
            {
                if (m_SuccessDiceLocators[diceIndex - 1] != null)
                {
                    m_SuccessDiceLocators[diceIndex-1].SetActive(true);
                }
            }

            // With target_num 3 this gives 400 / 6 = 66, so together with the failure figure of 33
            // the two add up to 99.
            int success_percentage = (7 - target_num) * 100 / 6;
            m_SuccessChanceText.text = success_percentage.ToString() + "%";


            if (m_countryAfter != null)
            {
                DestroyImmediate(m_countryAfter);
            }

            // In preview the country built from the after-influence fields goes to the preview
            // locator instead of the result locator.
            m_countryAfter = Country.CreateTemporaryCountry(countryDefIndex);
            if (m_countryAfter != null)
            {
                Country country = m_countryAfter.GetComponent<Country>();
                if (country != null)
                {
                    country.SetInfluence(warCountryData.war_country_after_influence_ussr, warCountryData.war_country_after_influence_usa);
                }

                m_countryAfter.transform.SetParent(m_rightCountryPreviewLocator.transform, false);
                m_countryAfter.transform.localPosition = Vector3.zero;
            }


            if (m_Preview_MilOpsText != null)
            {
                m_Preview_MilOpsText.text = warCountryData.war_military_ops_gain.ToString();
            }

            // The preview shows the victory point gain for the war player's side whatever the
            // outcome; nothing is saved for Check here.
            if (bIsUSA)
            {
                 if (m_Preview_VP_Display_USSR != null)
                {
                    m_Preview_VP_Display_USSR.SetActive(false);
                }

                if (m_Preview_VP_Display_USA != null)
                {
                    m_Preview_VP_Display_USA.SetActive(true);
                }

                if (m_Preview_VP_Text_USA != null)
                {
                    m_Preview_VP_Text_USA.text = warCountryData.war_victory_point_gain.ToString("D2");
                }
            }
            else
            {
                if (m_Preview_VP_Display_USA != null)
                {
                    m_Preview_VP_Display_USA.SetActive(false);
                }

                if (m_Preview_VP_Display_USSR != null)
                {
                    m_Preview_VP_Display_USSR.SetActive(true);
                }

                if (m_Preview_VP_Text_USSR != null)
                {
                    m_Preview_VP_Text_USSR.text = warCountryData.war_victory_point_gain.ToString("D2");
                }
            }
        }

        // The early return above frees the buffer on its own path, so each call that pins it also
        // releases it.
        handle.Free();
    }

    public void ReturnCard()
    {
        // Destroys the temporary card immediately; does nothing when there is none.
        if (m_playedCard != null)
        {
            DestroyImmediate(m_playedCard);
            m_playedCard = null;
        }
    }

    /// <summary>
    /// Serializable so each slot's flag image and location tooltip can be assigned in the
    /// inspector; UpdateDisplay sets the sprite, visibility and tooltip text.
    /// </summary>
    [System.Serializable]
    public struct CountryFlag
    {
        public Image flagImage;
        public Tooltip_Location tooltip;
    }

}   //ActionPopup_War
