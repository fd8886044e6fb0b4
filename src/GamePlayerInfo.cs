/*
 * A player as the native library reports it.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct GamePlayerInfo
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    public string displayName;
}
