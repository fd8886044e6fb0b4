/*
 * One player's space race standing: current_level and the player_used flags belong to
 * space_race_player_index, the opponent fields to the other superpower.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct GamePlayerSpaceRaceState
{
    public int space_race_player_index;
    public int space_race_current_level;
    public int space_race_next_level;
    public int space_race_opponent_level;
    public int space_race_required_roll;
    public int space_race_advance_victory_points;
    public int player_used_coup_reroll;
    public int player_used_influence_reduction;
    public int opponent_used_coup_reroll;
    public int opponent_used_influence_reduction;
}
