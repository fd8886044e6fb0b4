/*
 * Shows both sides' display names and each side's online rating before and after the current game,
 * in a popup whose opening, closing and hiding are driven by an Animator. UpdateDisplay fills the
 * names from player info read into a pinned buffer, then tries to fetch the game result. If no
 * result is available yet, the rating fields are blanked and Update polls UpdatePlayerRating every
 * frame until one is read. SetActive always unhides first, while SetHideValue asks the popup
 * manager before changing the hidden state.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class DetailsPopup_OnlinePlayerRating : Popup_Base
{
    /// <summary>
    /// Size in bytes of the pinned buffer handed to the native calls; every struct read back with
    /// Marshal.PtrToStructure comes from this many bytes.
    /// </summary>
    public const int k_maxDataSize = 256;

    public Text m_PlayerNameUS;
    public Text m_PreviousRatingUS;
    public Text m_NewRatingUS;
    public Text m_RatingChangeUS;
    public GameObject m_RatingArrowUpUS;
    public GameObject m_RatingArrowDownUS;

    public Text m_PlayerNameUSSR;
    public Text m_PreviousRatingUSSR;
    public Text m_NewRatingUSSR;
    public Text m_RatingChangeUSSR;
    public GameObject m_RatingArrowUpUSSR;
    public GameObject m_RatingArrowDownUSSR;
    /// <summary>
    /// Set once a game result has been read; while false, Update retries the network result every
    /// frame.
    /// </summary>
    bool m_bHasPlayerRating = false;
    /// <summary>
    /// Mirrors the Animator's IsHidden flag so GetIsHidden can answer without querying the
    /// Animator.
    /// </summary>
    bool m_bIsHidden = false;

    public Animator m_animator;
    public GameObject m_showButton = null;
    public GameObject m_checkButton = null;

    /// <summary>
    /// Initial ratings from the last result read, reset to zero when no result is available.
    /// </summary>
    public int m_USSR_OldRating = 0;
    public int m_USA_OldRating = 0;

    override public void ActivatePopup()
    {
        SetActive(true);
    }

    override public void DismissPopup()
    {
        SetActive(false);
    }

    void LateUpdate()
    {
    }

    /// <summary>
    /// Opening and closing both go through here: the GameObject is always enabled, any hidden state
    /// is cleared, and the IsOpen flag plus the InTrans trigger drive the transition, so closing is
    /// left to the Animator rather than deactivating the object here.
    /// </summary>
    public void SetActive(bool bActive)
    {
        HidePopup(false);
        gameObject.SetActive(true);
        m_animator.SetBool("IsOpen", bActive);
        m_animator.SetTrigger("InTrans");
    }

    /// <summary>
    /// The show button is active exactly while the popup is hidden.
    /// </summary>
    void HidePopup(bool bIsHidden)
    {
        m_animator.SetBool("IsHidden", bIsHidden);
        m_bIsHidden = bIsHidden;

        if (m_showButton != null)
            m_showButton.SetActive(bIsHidden);
    }

    /// <summary>
    /// The popup manager must accept the hide or restore first; if it refuses, neither the Animator
    /// nor m_bIsHidden changes.
    /// </summary>
    public void SetHideValue(bool bIsHidden)
    {
        if (bIsHidden)
        {
            if (!m_PopupManager.HideActivePopup(this))
                return;
        }
        else
        {
            if (!m_PopupManager.RestoreHiddenPopup(this))
                return;
        }

        HidePopup(bIsHidden);
    }

    public override bool GetIsHidden()
    {
        return m_bIsHidden;
    }

    public void UpdateDisplay()
    {
        // Cleared so that Update resumes polling if the rating lookup at the end of this call
        // fails.
        m_bHasPlayerRating = false;

        if (m_checkButton != null)
            m_checkButton.SetActive(true);

        TwilightStruggle ts = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
        byte[] dataBuf = new byte[k_maxDataSize];
        // Pinned so the native library can write into the array through a fixed address; this one
        // buffer serves both name reads and is freed before the rating lookup, which pins its own.
        GCHandle gch = GCHandle.Alloc(dataBuf, GCHandleType.Pinned);
        IntPtr dataPtr = gch.AddrOfPinnedObject();

        {
            // m_PlayerID maps each superpower to the index passed to GetGamePlayerInfo.
            int idx = ts.m_GameWorld.m_PlayerID[(int)EPlayer.USSR];
            TwilightLib.GetGamePlayerInfo(idx, dataPtr, k_maxDataSize);
            GamePlayerInfo info = (GamePlayerInfo)(Marshal.PtrToStructure(dataPtr, typeof(GamePlayerInfo)));
            if (m_PlayerNameUSSR != null)
                m_PlayerNameUSSR.text = info.displayName;
        }

        {
            int idx = ts.m_GameWorld.m_PlayerID[(int)EPlayer.US];
            TwilightLib.GetGamePlayerInfo(idx, dataPtr, k_maxDataSize);
            GamePlayerInfo info = (GamePlayerInfo)(Marshal.PtrToStructure(dataPtr, typeof(GamePlayerInfo)));
            if (m_PlayerNameUS != null)
                m_PlayerNameUS.text = info.displayName;
        }

        gch.Free();

        // When no result exists yet, rating text left from an earlier game is cleared instead of
        // staying on screen.
        if (!UpdatePlayerRating())
            ClearPlayerRating();
    }

    void ClearPlayerRating()
    {
        m_USSR_OldRating = m_USA_OldRating = 0;
        if (m_PreviousRatingUSSR != null)
            m_PreviousRatingUSSR.text = string.Empty;
        if (m_NewRatingUSSR != null)
            m_NewRatingUSSR.text = string.Empty;
        if (m_RatingChangeUSSR != null)
            m_RatingChangeUSSR.text = string.Empty;
        if (m_RatingArrowUpUSSR != null)
            m_RatingArrowUpUSSR.SetActive(false);
        if (m_RatingArrowDownUSSR != null)
            m_RatingArrowDownUSSR.SetActive(false);

        if (m_PreviousRatingUS != null)
            m_PreviousRatingUS.text = string.Empty;
        if (m_NewRatingUS != null)
            m_NewRatingUS.text = string.Empty;
        if (m_RatingChangeUS != null)
            m_RatingChangeUS.text = string.Empty;
        if (m_RatingArrowUpUS != null)
            m_RatingArrowUpUS.SetActive(false);
        if (m_RatingArrowDownUS != null)
            m_RatingArrowDownUS.SetActive(false);
    }

    /// <summary>
    /// Reads the network result for the current game and matches each of its two entries to a side
    /// by comparing userID with m_PlayerID; an entry matching neither side is ignored. Returns
    /// whether the result was retrieved, and frees the pinned buffer on both paths.
    /// </summary>
    bool UpdatePlayerRating()
    {
        TwilightStruggle ts = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
        byte[] dataBuf = new byte[k_maxDataSize];
        GCHandle gch = GCHandle.Alloc(dataBuf, GCHandleType.Pinned);
        IntPtr dataPtr = gch.AddrOfPinnedObject();
        uint gameID = TwilightLib.GetCurrentGameID();
        bool isRetrieved = TwilightLib.NetworkGetGameResultData(gameID, dataPtr, k_maxDataSize);

        if (isRetrieved)
        {
            NetworkGameResultData result;
            result = (NetworkGameResultData)(Marshal.PtrToStructure(dataPtr, typeof(NetworkGameResultData)));

            for (int i = 0; i < 2; ++i)
            {
                int oldRating = (int)result.result_player_data[i].initialRating;
                int newRating = (int)result.result_player_data[i].updatedRating;
                // Example: initial 1500 and updated 1488 give -12, so the change text shows 12 and
                // only the down arrow is on; a zero change shows 0 with both arrows off.
                int diffRating = newRating - oldRating;

                if (ts.m_GameWorld.m_PlayerID[(int)EPlayer.USSR] == result.result_player_data[i].userID)
                {
                    m_USSR_OldRating = oldRating;
                    if (m_PreviousRatingUSSR != null)
                        m_PreviousRatingUSSR.text = oldRating.ToString();
                    if (m_NewRatingUSSR != null)
                        m_NewRatingUSSR.text = newRating.ToString();
                    if (m_RatingChangeUSSR != null)
                        m_RatingChangeUSSR.text = Math.Abs(diffRating).ToString();
                    if (m_RatingArrowUpUSSR != null)
                        m_RatingArrowUpUSSR.SetActive(diffRating > 0);
                    if (m_RatingArrowDownUSSR != null)
                        m_RatingArrowDownUSSR.SetActive(diffRating < 0);
                }
                else if (ts.m_GameWorld.m_PlayerID[(int)EPlayer.US] == result.result_player_data[i].userID)
                {
                    m_USA_OldRating = oldRating;
                    if (m_PreviousRatingUS != null)
                        m_PreviousRatingUS.text = oldRating.ToString();
                    if (m_NewRatingUS != null)
                        m_NewRatingUS.text = newRating.ToString();
                    if (m_RatingChangeUS != null)
                        m_RatingChangeUS.text = Math.Abs(diffRating).ToString();
                    if (m_RatingArrowUpUS != null)
                        m_RatingArrowUpUS.SetActive(diffRating > 0);
                    if (m_RatingArrowDownUS != null)
                        m_RatingArrowDownUS.SetActive(diffRating < 0);
                }
            }

            // Set even when no entry matched either side, which still stops further polling.
            m_bHasPlayerRating = true;
        }

        gch.Free();
        return isRetrieved;
    }

    /// <summary>
    /// Polls every frame until a result is read; after that it does nothing until UpdateDisplay
    /// clears the flag again.
    /// </summary>
    public void Update()
    {
        if (!m_bHasPlayerRating)
            UpdatePlayerRating();
    }

}
