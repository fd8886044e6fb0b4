/*
 * An online game's result: each player's rating before and after it.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct NetworkGameResultData
{
    [StructLayout(LayoutKind.Sequential)]
    public struct PlayerResult
    {
        public int userID;
        public uint initialRating;
        public uint updatedRating;
    }

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public PlayerResult[] result_player_data;
}
