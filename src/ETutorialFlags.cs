/*
 * Tutorial flag bits that hide or force a popup's buttons.
 */
public enum ETutorialFlags
{
    BLOCK_ALTERNATIVE = 16,
    BLOCK_RESULTS = 32,
    BLOCK_COMMIT = 128,
    FORCE_RESULTS = 512,
    FORCE_COMMIT = 2048
}
