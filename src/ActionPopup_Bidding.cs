/*
 * Runs the opening-bid pop-up as two views on one object. UpdateDisplay opens the entry view at
 * zero. Arrow presses and holds change the count through UpdateCount, which clamps it, while
 * Update drives the hold repeat from a timer that both arrows share. The check button turns the
 * count and side toggle into one signed bid, submits it and closes the pop-up.
 * UpdateDisplayResults fills the second view, settles ties and reads the local player's info from
 * native code to choose the side shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;

public class ActionPopup_Bidding : Popup_Base
{
    /// <summary>
    /// Seconds an arrow must stay held before the first repeat step.
    /// </summary>
    public const float m_kWaitTimeStart = 1.0f;
    /// <summary>
    /// Seconds between repeat steps once repeating has begun.
    /// </summary>
    public const float m_kWaitTimeTick = 0.1f;

    /// <summary>
    /// Upper bound of the shown count; the submitted bid is one higher, so at most 51.
    /// </summary>
    public const int m_kMaxValue = 50;

    // Action Node Objects
    public Text m_numberText;
    public Toggle m_toggleUSA;
    public AudioSource m_soundSelect;

    // Popup Nodes
    public GameObject m_baseNodeAction;
    public GameObject m_baseNodeResults;

    // Decision Resolution Node Objects
    public Sprite m_spriteUSSR;
    public Sprite m_spriteUSA;
    public Text m_player1Name;
    public Text m_player2Name;
    public Text m_player1Bid;
    public Text m_player2Bid;
    public Image m_player1SideImage;
    public Image m_player2SideImage;
    public Text m_winnerName;
    public Text m_localPlayerSideText;
    public Image m_localPlayerSideImage;
    public Text m_loserName;
    public Text m_loserInfluence;

    [SerializeField]
    private GameObject m_ActionButton_Check;

    /// <summary>
    /// Shown count, kept within 0..m_kMaxValue by UpdateCount.
    /// </summary>
    private int m_value = 0;
    /// <summary>
    /// Hold state per arrow: 0 not held, 1 held and waiting m_kWaitTimeStart, 2 repeating every
    /// m_kWaitTimeTick.
    /// </summary>
    private int m_isPressingDown = 0;
    private int m_isPressingUp = 0;
    /// <summary>
    /// Time since the last step; one timer serves both arrows, so every press or release restarts
    /// it.
    /// </summary>
    private float m_currentTimer = 0.0f;

    public override void ActivatePopup()
    {
        ShowPopupButtons();

        this.gameObject.SetActive(true);
    }

    public override void DismissPopup()
    {
        HidePopupButtons();

        this.gameObject.SetActive(false);
    }

    public void HidePopupButtons()
    {
        if (m_ActionButton_Check != null) m_ActionButton_Check.SetActive(false);
    }

    public void ShowPopupButtons()
    {
        if (m_ActionButton_Check != null) m_ActionButton_Check.SetActive(true);
    }

    public override void OnActionButtonCheck()
    {
        // Only the entry view submits a bid; from the results view the button just closes the
        // pop-up.
        if (m_baseNodeAction.activeSelf)
        {
            // Send the selected value and player
            int bidValue = m_value + 1;
            // The count is offset by one and negated when the USA toggle is off, so a shown 4 is
            // sent as -5, passed on as the two's-complement bit pattern of a uint.
            if (!m_toggleUSA.isOn) bidValue *= -1;
            GameOptions.SelectOptionByHintWithData(41136, (uint)bidValue);
            TwilightLib.CommitTemporaryMoveBuffer();
        }
        m_PopupManager.SetPopup(EPopups.NONE);
    }

    void Update()
    {
        // Holding the down arrow steps once on the press, again after 1.0 s, when the state moves
        // to 2, and then every 0.1 s until OnArrowRelease.
        if (m_isPressingDown > 0)
        {
            m_currentTimer += Time.deltaTime;
            if (m_isPressingDown == 2 && m_currentTimer >= m_kWaitTimeTick)
            {
                if (m_soundSelect != null) m_soundSelect.Play();
                m_value--;
                m_currentTimer = 0.0f;
                UpdateCount();
            }
            else if (m_isPressingDown == 1 && m_currentTimer >= m_kWaitTimeStart)
            {
                if (m_soundSelect != null) m_soundSelect.Play();
                m_value--;
                m_currentTimer = 0.0f;
                UpdateCount();
                m_isPressingDown = 2;
            }
        }

        // Mirrors the down branch with an increment; since UpdateCount clamps, holding at 50 keeps
        // playing the sound without changing the count.
        if (m_isPressingUp > 0)
        {
            m_currentTimer += Time.deltaTime;
            if (m_isPressingUp == 2 && m_currentTimer >= m_kWaitTimeTick)
            {
                if (m_soundSelect != null) m_soundSelect.Play();
                m_value++;
                m_currentTimer = 0.0f;
                UpdateCount();
            }
            else if (m_isPressingUp == 1 && m_currentTimer >= m_kWaitTimeStart)
            {
                if (m_soundSelect != null) m_soundSelect.Play();
                m_value++;
                m_currentTimer = 0.0f;
                UpdateCount();
                m_isPressingUp = 2;
            }
        }
    }

    public void OnUpArrowPress()
    {
        if (m_soundSelect != null) m_soundSelect.Play();
        m_value++; m_currentTimer = 0.0f;
        UpdateCount();
        // The press itself steps once here; Update only adds repeats while this state stays above
        // zero.
        m_isPressingUp = 1;
    }

    public void OnDownArrowPress()
    {
        if (m_soundSelect != null) m_soundSelect.Play();
        m_value--; m_currentTimer = 0.0f;
        UpdateCount();
        m_isPressingDown = 1;
    }

    public void OnArrowRelease()
    {
        m_isPressingUp = 0; m_isPressingDown = 0; m_currentTimer = 0.0f;
    }

    public void UpdateDisplay()
    {
        // Reset the action node 
        m_baseNodeAction.SetActive(true);
        m_baseNodeResults.SetActive(false);

        // Load initial values
        m_value = 0; OnArrowRelease();
        // Redraws the reset count, so each showing starts at 0 with no arrow left held.
        UpdateCount();
    }

    public void UpdateDisplayResults(string player1Name, string player2Name, 
        int player1Bid, int player2Bid, int player1BidSide, int player2BidSide, int tieBreaker)
    {
        // Show the results node
        m_baseNodeAction.SetActive(false);
        m_baseNodeResults.SetActive(true);

        // Load resutls for both bidding players
        m_player1Name.text = player1Name;
        m_player2Name.text = player2Name;
        // Bid texts are set before the tie is settled, so the -1 below never reaches the display.
        m_player1Bid.text = player1Bid.ToString();
        m_player2Bid.text = player2Bid.ToString();
        m_player1SideImage.sprite = (player1BidSide == (int)Side.USSR) ? m_spriteUSSR : m_spriteUSA;
        m_player2SideImage.sprite = (player2BidSide == (int)Side.USSR) ? m_spriteUSSR : m_spriteUSA;

        // Handle tiebreaker logic for results display
        if (player1Bid == player2Bid)
        {
            // Ties are settled by lowering one local copy to -1: with both at 3 and tieBreaker 1,
            // player 2 wins; any other tieBreaker makes player 1 the winner.
            if(tieBreaker == 1)
            {
                player1Bid = -1;
            }
            else
            {
                player2Bid = -1;
            }
        }

         TwilightStruggle TS = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
        bool isLocalUSSR = false;

        // Setup local player result text
        GamePlayerInfo localPlayerInfo;
        // The native call fills a 256-byte buffer pinned so its address stays fixed; the struct is
        // copied out, and the handle is freed after the name checks.
        byte[] array = new byte[256];
        GCHandle handle = GCHandle.Alloc(array, GCHandleType.Pinned);
        System.IntPtr pArray = handle.AddrOfPinnedObject();
        TwilightLib.GetGamePlayerInfo(TwilightLib.GetLocalPlayerIndex(), pArray, 256);
        localPlayerInfo = (GamePlayerInfo)Marshal.PtrToStructure(pArray, typeof(GamePlayerInfo));

        // The bid winner gets the side it bid for and the loser the other side, so a local player
        // 1 who wins with a USSR bid is shown as USSR.
        if (localPlayerInfo.displayName == player1Name)
        {
            if (player1Bid > player2Bid)
            {
                isLocalUSSR = (player1BidSide == (int)Side.USSR);
            }
            else
            {
                isLocalUSSR = (player2BidSide == (int)Side.USA);
            }
        }
        else if (localPlayerInfo.displayName == player2Name)
        {
            if (player2Bid > player1Bid)
            {
                isLocalUSSR = (player2BidSide == (int)Side.USSR);
            }
            else
            {
                isLocalUSSR = (player1BidSide == (int)Side.USA);
            }
        }
        else
        {
            // With no name match isLocalUSSR stays false, so the view shows USA.
            Debug.LogError("No match to local player index:" + TwilightLib.GetLocalPlayerIndex());
            Debug.LogError("Player 0: " + TS.m_GameWorld.m_PlayerID[0] + ", Player 1 ID: " + TS.m_GameWorld.m_PlayerID[1]);
        }
        handle.Free();

        // Load who was the winner and loser
        m_winnerName.text = (player1Bid > player2Bid) ? player1Name : player2Name;
        m_loserName.text = (player1Bid > player2Bid) ? player2Name : player1Name;

        // Display who lost how much influence
        if (player1BidSide == player2BidSide)
        {
            m_loserInfluence.text = ((player1Bid > player2Bid) ? player1Bid : player2Bid).ToString();
        }
        else
        {
            m_loserInfluence.text = "0";
        }

        // Display the result for the local player
        m_localPlayerSideText.text = isLocalUSSR ? "USSR" : "USA";
        m_localPlayerSideImage.sprite = isLocalUSSR ? m_spriteUSSR : m_spriteUSA;

    }

    private void UpdateCount()
    {
        // A step below 0 or above m_kMaxValue is undone here, so a down press at 0 leaves 0.
        if (m_value < 0) m_value = 0;
        else if (m_value > m_kMaxValue) m_value = m_kMaxValue;

        // Update the UI Text box
        m_numberText.text = m_value.ToString();
    }
}
