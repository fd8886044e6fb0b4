/*
 * Game states the native library copies into the popups' buffers, laid out in declaration order
 * with fixed-size arrays, each fitting the buffer its callers pass (256 bytes, 512 for the region
 * score). Card entries hold instance IDs (number + 100) unless named as numbers; country entries
 * hold country definition indices, 0 meaning an empty slot.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Only a container for the nested structs; it holds no data of its own.
/// </summary>
public class GameData
{
    /// <summary>
    /// Sequential layout keeps fields in written order, every int taking 4 bytes and each
    /// ByValArray laid inline; this struct is 7 + 8 + 10 = 25 ints, 100 bytes, so reordering or
    /// inserting a field shifts every field after it against what the native side writes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PlayerCoupCountryState
    {
        /// <summary>
        /// Being a struct, assigning or passing this state copies the int fields, but the array
        /// fields still point at the same arrays; Program reuses one value, changes coup_die_result
        /// and stores it again.
        /// </summary>
        public int coup_player_index;
        public int coup_phasing_player;
        public int coup_source_card_id;
        public int coup_operations_points;
        public int coup_operations_bonus;
        public int coup_die_roll_adjust;
        /// <summary>
        /// The id array below has 8 fixed slots; a packed entry for instance 126 owned by player 2
        /// is (2 &lt;&lt; 16) + 126 = 131198, and id &amp; 0xFFFF and id &gt;&gt; 16 give back 126
        /// and 2.
        /// </summary>
        public int coup_operations_adjust_count;
        // Low 16 bits the card instance ID, high 16 bits the owning player ID.
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public int[] coup_operations_adjust_id;
        public int coup_country_stability;
        public int coup_country_before_influence_ussr;
        public int coup_country_before_influence_usa;
        public int coup_stability_target;
        public int coup_gain_military_ops;
        public int coup_die_result;
        public int coup_die_reroll;
        public int coup_cuban_missile_crisis;
        public int coup_current_defcon;
        public int coup_degrade_defcon;
    }

    /// <summary>
    /// 3 + 6 + 6 + 5 + 8 + 2 = 30 ints, 120 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PlayerRealignmentCountryState
    {
        public int realign_player_index;
        public int realign_country_before_influence_ussr;
        public int realign_country_before_influence_usa;
        /// <summary>
        /// When a struct is marshalled to native memory, each ByValArray must hold exactly its
        /// SizeConst entries, here 6, or the marshaller throws; Program builds the coup's 8-slot
        /// array as new int[8] to match.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public int[] realign_adjacent_control_ussr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public int[] realign_adjacent_control_usa;
        public int realign_die_roll_adjust_ussr;
        public int realign_die_roll_bonus_ussr;
        public int realign_die_roll_adjust_usa;
        public int realign_die_roll_bonus_usa;
        public int realign_die_roll_adjust_count;
        // Low 16 bits the card instance ID, high 16 bits the owning player ID.
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public int[] realign_die_roll_adjust_id;
        public int realign_die_result_ussr;
        public int realign_die_result_usa;
    }

    /// <summary>
    /// 11 + 6 + 4 = 21 ints, 84 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PlayerWarCountryState
    {
        public int war_player_index;
        public int war_source_card_id;
        public int war_country_id;
        public int war_country_before_influence_ussr;
        public int war_country_before_influence_usa;
        public int war_country_after_influence_ussr;
        public int war_country_after_influence_usa;
        public int war_die_adjust_opponent_control;
        public int war_die_adjust_adjacent_control;
        public int war_die_adjust_chinese_civil_war;
        public int war_adjacent_control_count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public int[] war_adjacent_control;
        public int war_success_roll_target;
        public int war_die_result;
        public int war_military_ops_gain;
        public int war_victory_point_gain;
    }

    /// <summary>
    /// 4 ints, 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PlayerTrapState
    {
        public int trap_player_index;
        public int trap_source_id;
        public int trap_discard_card_id;
        public int trap_escape_roll_target;
    }

    /// <summary>
    /// The card number plus two blocks of 37 ints, USA then USSR, make 75 ints, 300 bytes, more
    /// than a 256-byte buffer can take.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GameRegionScoreState
    {
        // A card number, not an instance ID.
        public int score_card_number;
        public int control_battleground_count_usa;
        /// <summary>
        /// Seven battleground slots and, further down, 18 non-battleground slots per side; the 18
        /// matches Scene.k_ArraySize.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public int[] control_battleground_list_usa;
        public int control_nonbattleground_count_usa;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
        public int[] control_nonbattleground_list_usa;
        public int control_adjacent_to_enemy_count_usa;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public int[] control_adjacent_to_enemy_list_usa;
        public int player_score_state_usa;
        public int player_state_victory_points_usa;
        public int region_victory_points_usa;
        public int control_battleground_count_ussr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public int[] control_battleground_list_ussr;
        public int control_nonbattleground_count_ussr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
        public int[] control_nonbattleground_list_ussr;
        public int control_adjacent_to_enemy_count_ussr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public int[] control_adjacent_to_enemy_list_ussr;
        public int player_score_state_ussr;
        public int player_state_victory_points_ussr;
        public int region_victory_points_ussr;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RegionFinalScore
    {
        public int region_victory_points_ussr;
        public int region_victory_points_usa;
    }

    /// <summary>
    /// Six RegionFinalScore pairs of 2 ints plus china_card make 13 ints, 52 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GameFinalScoreState
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public RegionFinalScore[] region;
        // -1 the USSR holds the China card, 1 the USA.
        public int china_card;
    }

    /// <summary>
    /// 2 + 9 + 9 = 20 ints, 80 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GameTurnPlayedCards
    {
        public int action_round_count_ussr;
        public int action_round_count_usa;
        // Card numbers per action round, 0 for none.
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public int[] played_cards_ussr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public int[] played_cards_usa;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GameDeckCounts
    {
        public int draw_pile_count;
        public int discard_pile_count;
        public int removed_pile_count;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CrisisCardResolutionState
    {
        /// <summary>
        /// Subtracting CardDefinitions' offset of 100 gives the printed number, so instance 140 is
        /// card 40.
        /// </summary>
        public int crisis_card_instance_id;
        public int statecraft_card_ussr;
        public int statecraft_card_usa;
        public int statecraft_cards_revealed;
    }
}
