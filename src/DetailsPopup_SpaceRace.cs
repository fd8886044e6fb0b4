/*
 * Draws the space race track from the local player's point of view: the space each superpower
 * occupies, the abilities a side holds that the other has not reached, and, on the alternate track
 * only, which of those abilities have been used. ActivatePopup finds the game object, calls
 * UpdateDisplay, plays the open sound, shows the check button and enables the popup; the check
 * button clears the popup through the popup manager. UpdateDisplay reads the native space race
 * state into a pinned buffer and converts its player and opponent levels into US and USSR levels.
 * It then enables the track chosen by a game parameter flag and sets every space's markers from
 * those two levels.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class DetailsPopup_SpaceRace : Popup_Base
{
    public const int k_maxDataSize = 256;

    /// <summary>
    /// One space on a track; each field is an optional scene object that is switched on or off, and
    /// any left unset is skipped.
    /// </summary>
    [Serializable]
    public struct SpaceRaceSpace
    {
        public GameObject   USSR;
        public GameObject   USA;
        public GameObject   Both;
        public GameObject   ActiveAbilityUSSR;  //  Highlighted
        public GameObject   ActiveAbilityUSA;
        public GameObject   AbilityUsedUSSR;    //  Crossed Out
        public GameObject   AbilityUsedUSA;     //  Crossed Out
    };

    [SerializeField]
    private GameObject                  m_StandardTrack;
    /// <summary>
    /// Indexed by level, so element i is the standard-track space for level i.
    /// </summary>
    [SerializeField]
    private SpaceRaceSpace[]            m_spaceRaceSpaces;
    [SerializeField]
    private GameObject                  m_AlternateTrack;
    /// <summary>
    /// Same layout for the alternate track; used-ability marks are only ever written at indices 4
    /// and 6, so this array must hold at least seven spaces.
    /// </summary>
    [SerializeField]
    private SpaceRaceSpace[]            m_AlternateSpaceRaceSpaces;
    [SerializeField]
    private GameObject                  m_USSR_Display;
    [SerializeField]
    private GameObject                  m_USA_Display;

    [SerializeField] GameObject m_ActionButton_Check;

    override public void ActivatePopup()
    {
        TwilightStruggle ts = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
        UpdateDisplay(ts);

        ts.m_musicHandler.PlaySoundEffect(SoundEffects.SpaceDetails);   //  Play the Space Track open sound effect

        ShowPopupButtons();

        gameObject.SetActive(true);
    }

    override public void DismissPopup()
    {
        HidePopupButtons();

        gameObject.SetActive(false);
    }

    public void HidePopupButtons()
    {
        if (m_ActionButton_Check != null)
            m_ActionButton_Check.SetActive(false);
    }

    public void ShowPopupButtons()
    {
        if (m_ActionButton_Check != null)
            m_ActionButton_Check.SetActive(true);
    }
    
    override public void OnActionButtonCheck()
    {
        m_PopupManager.SetPopup(EPopups.NONE);
    }

    public void UpdateDisplay(TwilightStruggle ts)
    {
        byte[] dataBuf = new byte[k_maxDataSize];
        GCHandle gch = GCHandle.Alloc(dataBuf, GCHandleType.Pinned);
        IntPtr dataPtr = gch.AddrOfPinnedObject();
        // The state is reported relative to this player: the current level and player_used flags
        // belong to the local side, the opponent level and opponent_used flags to the other side.
        int playerIdx = ts.GetLocalPlayerIndex();

        TwilightLib.GetGamePlayerSpaceRaceState(playerIdx, dataPtr, k_maxDataSize);
        GamePlayerSpaceRaceState spaceData = (GamePlayerSpaceRaceState)(Marshal.PtrToStructure(dataPtr, typeof(GamePlayerSpaceRaceState)));

        // Only the local side's display panel is shown.
        bool bIsUSA = ts.m_GameWorld.GetSuperpowerFromPlayerID(playerIdx) == EPlayer.US;
        if (m_USSR_Display != null)
            m_USSR_Display.SetActive(!bIsUSA);
        if (m_USA_Display != null)
            m_USA_Display.SetActive(bIsUSA);

        int usaLevel;
        int ussrLevel;
        // Example: a USSR player at level 5 with the opponent at 3 gives ussrLevel 5 and usaLevel
        // 3.
        if (bIsUSA)
        {
            usaLevel = spaceData.space_race_current_level;
            ussrLevel = spaceData.space_race_opponent_level;
        }
        else
        {
            ussrLevel = spaceData.space_race_current_level;
            usaLevel = spaceData.space_race_opponent_level;
        }

        // When additionalCardFlags has the 8 bit set, the alternate track is shown instead of the
        // standard one, and only it marks used abilities.
        if ((ts.m_GameWorld.m_GameParameters.additionalCardFlags & 8U) != 0)
        {
            //  Alternate Track
            if (m_StandardTrack != null)
                m_StandardTrack.SetActive(false);
            if (m_AlternateTrack != null)
                m_AlternateTrack.SetActive(true);

            // Both arrays are sized to the alternate track so the loop below can index them by
            // space.
            bool [] showUSSRAbilityUsed = new bool[m_AlternateSpaceRaceSpaces.Length];
            bool [] showUSAAbilityUsed = new bool[m_AlternateSpaceRaceSpaces.Length];
            for (int space = 0; space < m_AlternateSpaceRaceSpaces.Length; space++)
            {
                showUSSRAbilityUsed[space] = false;
                showUSAAbilityUsed[space] = false;
            }
            
            // A used mark goes only to the side strictly ahead, and only at space 4 or 6 when that
            // side has reached it and the trailing side has not; the flag comes from the player or
            // opponent fields depending on which side is local. Example: local US at 6 and USSR at
            // 3 marks US spaces 4 and 6 from player_used_coup_reroll and
            // player_used_influence_reduction. Equal levels mark nothing.
            if (bIsUSA)
            {
                if (ussrLevel > usaLevel)
                {
                    if (ussrLevel >= 4) //  4 = coup reroll
                    {
                        if (usaLevel < 4)
                            showUSSRAbilityUsed[4] = spaceData.opponent_used_coup_reroll != 0;

                        if (ussrLevel >= 6) //  6 = influence removal
                        {
                            if (usaLevel < 6)
                                showUSSRAbilityUsed[6] = spaceData.opponent_used_influence_reduction != 0;
                        }
                    }
                }
                else if (usaLevel > ussrLevel)
                {
                    if (usaLevel >= 4)  //  4 = coup reroll
                    {
                        if (ussrLevel < 4)
                            showUSAAbilityUsed[4] = spaceData.player_used_coup_reroll != 0;

                        if (usaLevel >= 6)  //  6 = influence removal
                        {
                            if (ussrLevel < 6)
                                showUSAAbilityUsed[6] = spaceData.player_used_influence_reduction != 0;
                        }
                    }
                }
            }
            else
            {
                if (ussrLevel > usaLevel)
                {
                    if (ussrLevel >= 4) //  4 = coup reroll
                    {
                        if (usaLevel < 4)
                            showUSSRAbilityUsed[4] = spaceData.player_used_coup_reroll != 0;

                        if (ussrLevel >= 6) //  6 = influence removal
                        {
                            if (usaLevel < 6)
                                showUSSRAbilityUsed[6] = spaceData.player_used_influence_reduction != 0;
                        }
                    }
                }
                else if (usaLevel > ussrLevel)
                {
                    if (usaLevel >= 4)  //  4 = coup reroll
                    {
                        if (ussrLevel < 4)
                            showUSAAbilityUsed[4] = spaceData.opponent_used_coup_reroll != 0;

                        if (usaLevel >= 6)  //  6 = influence removal
                        {
                            if (ussrLevel < 6)
                                showUSAAbilityUsed[6] = spaceData.opponent_used_influence_reduction != 0;
                        }
                    }
                }
            }

            // Per space: Both when the sides share it, USA or USSR when only that side is there,
            // and an active ability on every space above the trailing side up to the leading
            // side's level. Example: USA at 5 and USSR at 2 light USA abilities on spaces 3 to 5
            // and no USSR ones.
            for (int i = 0; i < m_AlternateSpaceRaceSpaces.Length; ++i)
            {
                if (m_AlternateSpaceRaceSpaces[i].Both != null)
                    m_AlternateSpaceRaceSpaces[i].Both.SetActive((i == usaLevel) && (i == ussrLevel));

                if (m_AlternateSpaceRaceSpaces[i].USA != null)
                    m_AlternateSpaceRaceSpaces[i].USA.SetActive((i == usaLevel) && (i != ussrLevel));

                if (m_AlternateSpaceRaceSpaces[i].USSR != null)
                    m_AlternateSpaceRaceSpaces[i].USSR.SetActive((i != usaLevel) && (i == ussrLevel));

                if (m_AlternateSpaceRaceSpaces[i].ActiveAbilityUSSR != null)
                    m_AlternateSpaceRaceSpaces[i].ActiveAbilityUSSR.SetActive((i <= ussrLevel) && (i > usaLevel));

                if (m_AlternateSpaceRaceSpaces[i].ActiveAbilityUSA != null)
                    m_AlternateSpaceRaceSpaces[i].ActiveAbilityUSA.SetActive((i <= usaLevel) && (i > ussrLevel));

                if (m_AlternateSpaceRaceSpaces[i].AbilityUsedUSSR != null)
                    m_AlternateSpaceRaceSpaces[i].AbilityUsedUSSR.SetActive(showUSSRAbilityUsed[i]);

                if (m_AlternateSpaceRaceSpaces[i].AbilityUsedUSA != null)
                    m_AlternateSpaceRaceSpaces[i].AbilityUsedUSA.SetActive(showUSAAbilityUsed[i]);
            }
        }
        else
        {
            //  Regular Track
            if (m_AlternateTrack != null)
                m_AlternateTrack.SetActive(false);
            if (m_StandardTrack != null)
                m_StandardTrack.SetActive(true);

            // Same placement rules as the alternate track, but used-ability marks are always
            // switched off here.
            for (int i = 0; i < m_spaceRaceSpaces.Length; ++i)
            {
                if (m_spaceRaceSpaces[i].Both != null)
                    m_spaceRaceSpaces[i].Both.SetActive((i == usaLevel) && (i == ussrLevel));

                if (m_spaceRaceSpaces[i].USA != null)
                    m_spaceRaceSpaces[i].USA.SetActive((i == usaLevel) && (i != ussrLevel));

                if (m_spaceRaceSpaces[i].USSR != null)
                    m_spaceRaceSpaces[i].USSR.SetActive((i != usaLevel) && (i == ussrLevel));

                if (m_spaceRaceSpaces[i].ActiveAbilityUSSR != null)
                    m_spaceRaceSpaces[i].ActiveAbilityUSSR.SetActive((i <= ussrLevel) && (i > usaLevel));

                if (m_spaceRaceSpaces[i].ActiveAbilityUSA != null)
                    m_spaceRaceSpaces[i].ActiveAbilityUSA.SetActive((i <= usaLevel) && (i > ussrLevel));

                if (m_spaceRaceSpaces[i].AbilityUsedUSSR != null)
                    m_spaceRaceSpaces[i].AbilityUsedUSSR.SetActive(false);

                if (m_spaceRaceSpaces[i].AbilityUsedUSA != null)
                    m_spaceRaceSpaces[i].AbilityUsedUSA.SetActive(false);
            }
        }

        // The pinned buffer is released once, after whichever track branch ran.
        gch.Free();
    }
}
