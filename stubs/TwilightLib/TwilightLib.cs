/*
 * Stand-in for the native rules library, not the library itself: it computes no rules. It holds
 * the state the host puts in, keyed by the arguments that select it (player, turn, country,
 * region), copies it into the caller's buffer and returns the bytes written, or 0 where it holds
 * none or the buffer is too small. It records the options and commits the game sends it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static class TwilightLib
{
    public enum GAME_ANIM_LOCATOR_PARENTS
    {
        ECrisisCardResult = 16
    }

    private static readonly Dictionary<string, object> s_State = new Dictionary<string, object>();

    public static int LocalPlayerIndex;
    public static uint CurrentGameID;
    public static int CommitCount;
    public static readonly List<(ushort selectionID, ushort selectionHint, uint data)> SelectedOptions = new List<(ushort, ushort, uint)>();

    /// <summary>
    /// Host side: holds state (a struct, an array of structs, or a DEFCON level) for the call
    /// whose selecting arguments are key.
    /// </summary>
    public static void Put(object state, params int[] key)
    {
        s_State[Key(state.GetType(), key)] = state;
    }

    public static void Reset()
    {
        s_State.Clear();
        SelectedOptions.Clear();
        LocalPlayerIndex = 0;
        CurrentGameID = 0;
        CommitCount = 0;
    }

    public static int GetLocalPlayerIndex() { return LocalPlayerIndex; }

    public static uint GetCurrentGameID() { return CurrentGameID; }

    public static int GetPendingDefconLevel(int player)
    {
        object level;
        return s_State.TryGetValue(Key(typeof(int), new int[] { player }), out level) ? (int)level : 0;
    }

    public static int GetGamePlayerInfo(int player, IntPtr buffer, int size) { return Copy<GamePlayerInfo>(buffer, size, player); }

    public static int GetGamePlayerCoupCountryState(int player, int country, IntPtr buffer, int size) { return Copy<GameData.PlayerCoupCountryState>(buffer, size, player, country); }

    public static int GetGamePlayerRealignmentCountryState(int player, int country, IntPtr buffer, int size) { return Copy<GameData.PlayerRealignmentCountryState>(buffer, size, player, country); }

    public static int GetGamePlayerWarCountryState(int player, int country, IntPtr buffer, int size) { return Copy<GameData.PlayerWarCountryState>(buffer, size, player, country); }

    public static int GetGamePlayerTrapState(int player, IntPtr buffer, int size) { return Copy<GameData.PlayerTrapState>(buffer, size, player); }

    public static int GetGamePlayerSpaceRaceState(int player, IntPtr buffer, int size) { return Copy<GamePlayerSpaceRaceState>(buffer, size, player); }

    public static int GetGameRegionScoreState(int region, int scoreCardNumber, IntPtr buffer, int size) { return Copy<GameData.GameRegionScoreState>(buffer, size, region, scoreCardNumber); }

    public static int GetGameFinalScoreState(bool bFinalScoring, IntPtr buffer, int size) { return Copy<GameData.GameFinalScoreState>(buffer, size); }

    public static int GetGameTurnPlayedCards(int turn, IntPtr buffer, int size) { return Copy<GameData.GameTurnPlayedCards>(buffer, size, turn); }

    public static int GetGameDeckCounts(IntPtr buffer, int size) { return Copy<GameData.GameDeckCounts>(buffer, size); }

    public static int GetCrisisCardResolutionState(IntPtr buffer, int size) { return Copy<GameData.CrisisCardResolutionState>(buffer, size); }

    public static bool NetworkGetGameResultData(uint gameID, IntPtr buffer, int size) { return Copy<NetworkGameResultData>(buffer, size, (int)gameID) > 0; }

    /// <summary>
    /// Copies the cards in play one record after another and returns how many records fit.
    /// </summary>
    public static int GetCardsInPlay(IntPtr buffer, int size)
    {
        object state;
        if (!s_State.TryGetValue(Key(typeof(GameEvent.CardInPlayStatus[]), new int[0]), out state))
        {
            return 0;
        }
        int recordSize = Marshal.SizeOf(typeof(GameEvent.CardInPlayStatus));
        int count = 0;
        foreach (GameEvent.CardInPlayStatus card in (GameEvent.CardInPlayStatus[])state)
        {
            if ((count + 1) * recordSize > size)
            {
                break;
            }
            Marshal.StructureToPtr(card, new IntPtr(buffer.ToInt64() + count * recordSize), false);
            count++;
        }
        return count;
    }

    public static void SelectGameOption(ushort selectionID, ushort selectionHint, uint data)
    {
        SelectedOptions.Add((selectionID, selectionHint, data));
    }

    public static void CommitTemporaryMoveBuffer()
    {
        CommitCount++;
    }

    private static int Copy<T>(IntPtr buffer, int size, params int[] key)
    {
        object state;
        int bytes = Marshal.SizeOf(typeof(T));
        if (!s_State.TryGetValue(Key(typeof(T), key), out state) || bytes > size)
        {
            return 0;
        }
        Marshal.StructureToPtr(state, buffer, false);
        return bytes;
    }

    private static string Key(Type type, int[] key)
    {
        return type.FullName + ":" + string.Join(",", key);
    }
}
