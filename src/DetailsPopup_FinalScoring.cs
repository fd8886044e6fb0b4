/*
 * Fills the final scoring breakdown. It pulls a snapshot of region and China card results from the
 * native library into a pinned buffer. It then colours and labels each region by the side leading
 * there and sums the totals. Positive differences favour the USA and negative ones the USSR.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using SmartLocalization;
using UnityEngine.UI;

public class DetailsPopup_FinalScoring : Popup_Base
{
	public const int k_maxDataSize = 256;
	
	[Serializable]
	public struct FinalScorePanel
	{
		public Text			regionScore;
		public ScorePanel	scorePanel;
		public Image		background;
		public GameObject	iconUSSR;
		public GameObject	iconUSA;
	};
	
	public GameObject	m_USSR_Display;
	public GameObject	m_USA_Display;

	public Color		m_colorUSSR;
	public Color		m_colorUSA;
	public Color		m_colorNeutral;

	public FinalScorePanel[]	m_scorePanels;

	public GameObject	m_ChinaCardUSSR;
	public GameObject	m_ChinaCardUSA;
	public Text			m_finalScoreUSSR;
	public Text			m_finalScoreUSA;
	public Text			m_finalScore;
	public Image		m_finalScoreBackground;

	public void UpdateDisplay(TwilightStruggle ts)
	{
		bool bIsUS = ts.m_GameWorld.GetSuperpowerFromPlayerID(ts.GetLocalPlayerIndex()) == EPlayer.US;
		
		if(m_USSR_Display != null) m_USSR_Display.SetActive(!bIsUS);
		if(m_USA_Display != null) m_USA_Display.SetActive(bIsUS);

		// The buffer is pinned so the native call can write through its address. A zero byte count
		// means no data, and the method frees the pin and leaves the display unchanged.
		byte[] managedArray = new byte[k_maxDataSize];
		GCHandle pinnedArray = GCHandle.Alloc( managedArray, GCHandleType.Pinned );
		IntPtr pointer = pinnedArray.AddrOfPinnedObject();
		int bytesCopied = TwilightLib.GetGameFinalScoreState(true, pointer, k_maxDataSize);
		if( bytesCopied == 0 )
		{
			pinnedArray.Free();

			return;
		}
		GameData.GameFinalScoreState gameFinalScoreState = (GameData.GameFinalScoreState)Marshal.PtrToStructure(pointer, typeof(GameData.GameFinalScoreState));
		int finalScoreUSSR = 0;
		int finalScoreUSA = 0;
		// Exactly six regions are read, so m_scorePanels must hold at least six entries.
		for( int regionIndex = 0; regionIndex < 6; regionIndex++ )
		{
			m_scorePanels[regionIndex].scorePanel.UpdateBarsNormal(gameFinalScoreState.region[regionIndex]);
			// The region score is USA minus USSR points. USA 5 and USSR 8 gives -3, which is shown
			// as 03 on the USSR colour and added to the USSR total.
			int regionScore = gameFinalScoreState.region[regionIndex].region_victory_points_usa - gameFinalScoreState.region[regionIndex].region_victory_points_ussr;
			if( regionScore == 0 )
			{
				m_scorePanels[regionIndex].background.color = m_colorNeutral;
				m_scorePanels[regionIndex].regionScore.color = Color.black;

				m_scorePanels[regionIndex].regionScore.text = "00";

				m_scorePanels[regionIndex].iconUSSR.SetActive(false);
				m_scorePanels[regionIndex].iconUSA.SetActive(false);
			}
			else if( regionScore < 0 )
			{
				m_scorePanels[regionIndex].background.color = m_colorUSSR;
				m_scorePanels[regionIndex].regionScore.color = Color.white;

				m_scorePanels[regionIndex].regionScore.text = (regionScore * -1).ToString("D2");

				m_scorePanels[regionIndex].iconUSA.SetActive(false);
				m_scorePanels[regionIndex].iconUSSR.SetActive(true);
				finalScoreUSSR += regionScore * -1;
			}
			else
			{
				m_scorePanels[regionIndex].background.color = m_colorUSA;
				m_scorePanels[regionIndex].regionScore.color = Color.white;

				m_scorePanels[regionIndex].regionScore.text = regionScore.ToString("D2");

				m_scorePanels[regionIndex].iconUSA.SetActive(true);
				m_scorePanels[regionIndex].iconUSSR.SetActive(false);
				finalScoreUSA += regionScore;
			}
		}

		// A china_card of -1 shows the USSR card, 1 shows the USA card, and any other value shows
		// neither.
		m_ChinaCardUSSR.SetActive(gameFinalScoreState.china_card == -1);
		m_ChinaCardUSA.SetActive(gameFinalScoreState.china_card == 1);
		m_finalScoreUSSR.text = finalScoreUSSR.ToString("D2");
		m_finalScoreUSA.text = finalScoreUSA.ToString("D2");
		// The China card value is added to the difference of the totals. USA 7, USSR 9 and
		// china_card 1 give -1, which is shown as 01 on the USSR colour.
		int finalScoreTotal = finalScoreUSA - finalScoreUSSR + gameFinalScoreState.china_card;
		if( finalScoreTotal == 0 )
		{
			m_finalScore.color = Color.black;

			m_finalScore.text = "00";

			m_finalScoreBackground.color = m_colorNeutral;
		}
		else if( finalScoreTotal < 0 )
		{
			m_finalScore.color = Color.white;

			m_finalScore.text = (finalScoreTotal * -1).ToString("D2");

			m_finalScoreBackground.color = m_colorUSSR;
		}
		else
		{
			m_finalScore.color = Color.white;

			m_finalScore.text = finalScoreTotal.ToString("D2");

			m_finalScoreBackground.color = m_colorUSA;
		}

		// The pin is released only after PtrToStructure has copied the data out.
		pinnedArray.Free();
	}
}
