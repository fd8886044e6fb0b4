/*
 * The space race track on the HUD. SetNeedsUpdate asks for a redraw, which the next frame makes
 * from the local player's space race state: each side's marker stands on its level.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class HUD_SpaceRaceTrack : MonoBehaviour
{
    public GameObject[] m_markersUSSR;
    public GameObject[] m_markersUSA;

    private bool m_bNeedsUpdate;

    public void SetNeedsUpdate()
    {
        m_bNeedsUpdate = true;
    }

    void Update()
    {
        if (!m_bNeedsUpdate)
        {
            return;
        }
        m_bNeedsUpdate = false;

        TwilightStruggle ts = GameObject.Find("/TwilightStruggle").GetComponent<TwilightStruggle>();
        byte[] buffer = new byte[256];
        GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
        IntPtr data = handle.AddrOfPinnedObject();
        int player = ts.GetLocalPlayerIndex();
        TwilightLib.GetGamePlayerSpaceRaceState(player, data, 256);
        GamePlayerSpaceRaceState state = (GamePlayerSpaceRaceState)Marshal.PtrToStructure(data, typeof(GamePlayerSpaceRaceState));
        handle.Free();

        bool bIsUSA = ts.m_GameWorld.GetSuperpowerFromPlayerID(player) == EPlayer.US;
        int levelUSA = bIsUSA ? state.space_race_current_level : state.space_race_opponent_level;
        int levelUSSR = bIsUSA ? state.space_race_opponent_level : state.space_race_current_level;
        for (int i = 0; i < m_markersUSA.Length; i++)
        {
            m_markersUSA[i].SetActive(i == levelUSA);
        }
        for (int i = 0; i < m_markersUSSR.Length; i++)
        {
            m_markersUSSR[i].SetActive(i == levelUSSR);
        }
    }
}
