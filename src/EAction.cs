/*
 * Option hints of the space race actions.
 */
public enum EAction
{
    EACTION_SP_SPACE_RACE_ROLL = 41102,
    EACTION_SP_SPACE_RACE_CANCEL = 41103
}
