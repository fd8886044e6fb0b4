/*
 * Shows the DEFCON track and both sides' military operations on a popup. ActivatePopup reads the
 * level and ops counts from the game world and passes them to UpdateDisplay. It then plays the
 * DEFCON sound and shows the check button before enabling the popup.
 */
using UnityEngine;

public class DetailsPopup_Defcon : Popup_Base
{
	/// <summary>
	/// Markers for one ops space; at most one of the three is on, depending on which sides occupy
	/// it.
	/// </summary>
	[ System.Serializable]
	public struct MilOpsSpace
	{
		public GameObject USSR;
		public GameObject USA;
		public GameObject Both;
	};

	public MilOpsSpace[]	m_milOpsSpaces;
	public GameObject[]	m_defconTrack;
	public GameObject 	m_USSR_Display;
	public GameObject 	m_USA_Display;

	[SerializeField]
	private GameObject		m_ActionButton_Check;

	
	public override void ActivatePopup()
	{
		TwilightStruggle twilightStruggle = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();

		// Ops slot 0 is passed as the USSR value and slot 1 as the USA value.
		UpdateDisplay(twilightStruggle.m_GameWorld.m_DefconLevel, twilightStruggle.m_GameWorld.m_MilitaryOps[0], twilightStruggle.m_GameWorld.m_MilitaryOps[1], twilightStruggle);

        twilightStruggle.m_musicHandler.PlaySoundEffect(SoundEffects.DefconChange);

		ShowPopupButtons();

		gameObject.SetActive(true);
	}

	public override void DismissPopup()
	{
		HidePopupButtons();

		gameObject.SetActive(false);
	}

	public void HidePopupButtons()
	{
		if(m_ActionButton_Check != null)
		{
			m_ActionButton_Check.SetActive(false);
		}
	}
	
	public void ShowPopupButtons()
	{
		if(m_ActionButton_Check != null)
		{
			m_ActionButton_Check.SetActive(true);
		}
	}	
	
	public override void OnActionButtonCheck()
	{
		m_PopupManager.SetPopup(EPopups.NONE);
	}
	
	public void UpdateDisplay(int defcon, int USSROps, int USOps, TwilightStruggle ts)
	{
		bool bIsUS = ts.m_GameWorld.GetSuperpowerFromPlayerID(ts.GetLocalPlayerIndex()) == EPlayer.US;

		if(m_USSR_Display != null) m_USSR_Display.SetActive(!bIsUS);
		if(m_USA_Display != null) m_USA_Display.SetActive(bIsUS);

		
		// The last space collects every value at or above its index. With six spaces it is index
		// 5, so ops of 5 or more land there while 0–4 match exactly.
		int nMilOpsSpaces = m_milOpsSpaces.Length - 1;

		for(int i = 0; i < nMilOpsSpaces; i++)
		{
			if (m_milOpsSpaces[i].Both != null) m_milOpsSpaces[i].Both.SetActive((i == USOps && i == USSROps));
			if (m_milOpsSpaces[i].USA != null) m_milOpsSpaces[i].USA.SetActive((i == USOps && i != USSROps));
			if (m_milOpsSpaces[i].USSR != null) m_milOpsSpaces[i].USSR.SetActive((i != USOps && i == USSROps));
		}
		if (m_milOpsSpaces[nMilOpsSpaces].Both != null) m_milOpsSpaces[nMilOpsSpaces].Both.SetActive((USOps >= nMilOpsSpaces && USSROps >= nMilOpsSpaces));
		if (m_milOpsSpaces[nMilOpsSpaces].USA != null) m_milOpsSpaces[nMilOpsSpaces].USA.SetActive((USOps >= nMilOpsSpaces && USSROps < nMilOpsSpaces));
		if (m_milOpsSpaces[nMilOpsSpaces].USSR != null) m_milOpsSpaces[nMilOpsSpaces].USSR.SetActive((USOps < nMilOpsSpaces && USSROps >= nMilOpsSpaces));

		for(int i = 0; i < m_defconTrack.Length; i++)
		{
			if(m_defconTrack[i] != null)
			{
				// Track entry i lights when defcon equals 5 - i, so DEFCON 5 is index 0 and DEFCON
				// 2 is index 3.
				m_defconTrack[i].SetActive(defcon == 5 - i);
			}
		}

	}
}
