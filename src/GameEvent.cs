/*
 * Records the native library reports about cards whose effects are in play.
 */
using System.Runtime.InteropServices;

public class GameEvent
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CardInPlayStatus
    {
        public int sourcecard_instance_id;
        public int owner_index;
    }
}
