/*
 * Runs the game-over popup. UpdateDisplay records the end type and winning side, themes the popup
 * and buttons to the winner, fetches both player names from the native library and picks a line
 * describing how the game ended. Opening and closing go through animator flags, and the object is
 * deactivated in LateUpdate once the close animation ends. Hiding goes through the popup manager
 * and is applied only when the manager agrees.
 */
using UnityEngine;
using SmartLocalization;
using System.Runtime.InteropServices;
using UnityEngine.UI;

public class DetailsPopup_GameOver : Popup_Base
{
	public const int k_maxDataSize = 256;

	public Text				m_NameWinner;
	public Text				m_NameLoser;
	public Text				m_TextDesc;


	[TextArea(3, 10)]
	public string[]			m_USSR_VictoryLines;
	[TextArea(3, 10)]
	public string[]			m_USA_VictoryLines;
	public Text				m_WinConditionText;

	int						m_EndType;
	bool					m_bIsHidden;

	public ColorBySuperPower m_colorizer;

	public Animator			m_animator;

	public GameObject		m_showButton;
	public GameObject		m_buttonSpacer;
	public GameObject		m_checkButton;

	public Image[]			m_buttonImages;
	public Sprite[]			m_buttonThemeSprites;

	/// <summary>
	/// Set by UpdateDisplay; true when the winner's superpower is the US.
	/// </summary>
	bool					m_bIsWinnerUSA;
	

	
	public int GetEndType() { return m_EndType; }

	public bool GetIsWinnerUSA() { return m_bIsWinnerUSA; }

	public override void ActivatePopup()
	{
		SetActive(true);
	}
	
	public override void DismissPopup()
	{
		SetActive(false);
	}

	void LateUpdate()
	{
		// Deactivation waits until the popup is neither open nor in transition and the current
		// state has played past its end.
		if( !m_animator.GetBool("IsOpen") && ! m_animator.GetBool("InTrans") )
		{
		    if( m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f )
		    {
		        gameObject.SetActive( false );
		    }
		}
	}

	public void SetActive(bool bActive)
	{
		// Both opening and closing first unhide and activate the object, so the close animation
		// can play before LateUpdate turns it off.
		HidePopup(false);

		gameObject.SetActive(true);

		m_animator.SetBool("IsOpen", bActive);
		m_animator.SetTrigger("InTrans");

		if (m_buttonSpacer != null && bActive == false)
		{
			m_buttonSpacer.SetActive(false);
		}
	}

	void HidePopup(bool bIsHidden)
	{
		m_animator.SetBool("IsHidden", bIsHidden);

		m_bIsHidden = bIsHidden;

		m_showButton.SetActive(bIsHidden);
		if (m_buttonSpacer != null)
		{
			m_buttonSpacer.SetActive(bIsHidden);
		}
	}

	public void SetHideValue(bool bIsHidden)
	{
		// The local hidden state and buttons change only when the popup manager accepts the hide
		// or restore request.
		if(bIsHidden)
		{
			if( ! m_PopupManager.HideActivePopup(this) )
			{
				return;
			}
		}
		else
		{
			if( ! m_PopupManager.RestoreHiddenPopup(this) )
			{
				return;
			}
		}

		HidePopup(bIsHidden);
	}

	public override bool GetIsHidden() { return m_bIsHidden; }

	public void UpdateDisplay(int winner_id, int end_type)
	{
		m_EndType = end_type;

		m_checkButton.SetActive(true);

		TwilightStruggle ts = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();

		m_bIsWinnerUSA = ts.m_GameWorld.GetSuperpowerFromPlayerID(winner_id) == EPlayer.US;

		m_colorizer.Colorize(m_bIsWinnerUSA);
		
		string[] lines = m_bIsWinnerUSA ? m_USA_VictoryLines : m_USSR_VictoryLines;
		if(lines != null && lines.GetLength(0) > 0)
		{
			// One victory line for the winning side is picked at random; an empty or missing list
			// leaves the previous text.
			int index = Random.Range(0, lines.GetLength(0));
			
			m_TextDesc.text = lines[index];
		}
		
		// Sprite 1 is used for a USA win and 0 otherwise, so m_buttonThemeSprites needs at least
		// two entries.
		int usaImageIndex = m_bIsWinnerUSA ? 1 : 0;

		for(int i = 0; i < m_buttonImages.GetLength(0); i++)
		{
			m_buttonImages[i].sprite = m_buttonThemeSprites[usaImageIndex];
		}
		

		// Get the winner and loser player name strings.
		int winnerIndex = m_bIsWinnerUSA ? 1 : 0;
		// m_PlayerID slot 1 is taken as the USA and slot 0 as the USSR, so the loser is the other
		// slot.
		int loserIndex = 1 - winnerIndex;
		byte[] managedArray = new byte[k_maxDataSize];
		GCHandle pinnedArray = GCHandle.Alloc( managedArray, GCHandleType.Pinned );
		System.IntPtr pointer = pinnedArray.AddrOfPinnedObject();
		// Get the player names.
		int player_id = ts.m_GameWorld.m_PlayerID[winnerIndex];

		// One pinned buffer serves both lookups; each result is copied out by PtrToStructure
		// before the next call overwrites it.
		TwilightLib.GetGamePlayerInfo(player_id, pointer, k_maxDataSize);
		GamePlayerInfo gamePlayerInfo = (GamePlayerInfo)Marshal.PtrToStructure(pointer, typeof (GamePlayerInfo));
		m_NameWinner.text = gamePlayerInfo.displayName;

		player_id = ts.m_GameWorld.m_PlayerID[loserIndex];
		TwilightLib.GetGamePlayerInfo(player_id, pointer, k_maxDataSize);
		gamePlayerInfo = (GamePlayerInfo)Marshal.PtrToStructure(pointer, typeof (GamePlayerInfo));
		m_NameLoser.text = gamePlayerInfo.displayName;
		

		switch ((GameOverType) end_type)
		{
			case GameOverType.VictoryPoints:
				m_WinConditionText.text = "The Game was Ended by Victory Point Track";
				break;
			case GameOverType.EuropeControl:
				m_WinConditionText.text = "The Game was Ended by European Control!";
				break;	
			case GameOverType.FinalScoring:
				m_WinConditionText.text = "The Game was Ended by Final Scoring!";
				break;	
			case GameOverType.DEFCON:
				m_WinConditionText.text = "The Game was Ended by DEFCON 1!";
				break;	
			case GameOverType.HeldCards:
				m_WinConditionText.text = "The Game was Ended by Held Scoring Cards!";
				break;
			case GameOverType.CubanMissileCrisis:
				m_WinConditionText.text = "The Game was Ended by Cuban Missile Crisis!";
				break;
			case GameOverType.Wargames:
				m_WinConditionText.text = "The Game was Ended by Wargames!";
				break;
			case GameOverType.Forfeit:
				// The forfeit text compares the local player index with winner_id to choose which
				// side's wording to show.
				if(ts.GetLocalPlayerIndex() ==  winner_id)
				{
					m_WinConditionText.text = "Your Opponent has Forfeited the Game!";
				}
				else
				{
					m_WinConditionText.text = "You have Forfeited the Game!";
				}
				break;
			default:
				m_WinConditionText.text = "The Game has Ended!";
				break;
		}

		pinnedArray.Free();
	}
}
