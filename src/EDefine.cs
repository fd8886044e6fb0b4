/*
 * Shared option hints and the popup tutorial flag bits.
 */
public static class EDefine
{
    public const int HINT_CMN_CANCEL_COUP = 40962;
    public const int HINT_TS_COUP_REROLL = 41140;
    public const int HINT_TS_COUP_COMMIT = 41141;

    public const uint kPopupPendingInteraction_CancelLastMove = 32u;
    public const uint kPopupPendingInteraction_DefconWarning = 128u;
    public const uint kPopupPendingInteraction_RequestCheck = 512u;
}
