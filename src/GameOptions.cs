/*
 * The options the engine offers the local player now, each with the ID of what it selects
 * (a card or country instance) and a hint saying what kind of choice it is. Selecting an option
 * sends it to the native library.
 */
public static class GameOptions
{
    public struct GameOption
    {
        public ushort selectionID;
        public ushort selectionHint;
        public string optionText;
    }

    public const int k_maxOptions = 64;

    public static GameOption[] m_GameOption = new GameOption[k_maxOptions];
    public static int m_OptionCount;
    // Set after a committed move, while the game waits for the other side.
    public static bool m_bShowWaitingMessage;

    public static bool IsSelectableHint(int hint)
    {
        return FindOption(hint, true) != -1;
    }

    public static bool IsSelectableInstanceID(int instanceID)
    {
        return FindOption(instanceID, false) != -1;
    }

    public static bool SelectOption(int index)
    {
        return Select(index, 0);
    }

    public static bool SelectOptionByHint(int hint)
    {
        return Select(FindOption(hint, true), 0);
    }

    public static bool SelectOptionByInstanceID(int instanceID)
    {
        return Select(FindOption(instanceID, false), 0);
    }

    public static bool SelectOptionByHintWithData(int hint, uint data)
    {
        return Select(FindOption(hint, true), data);
    }

    public static void SetWaitingMessage()
    {
        m_bShowWaitingMessage = true;
    }

    private static int FindOption(int value, bool bByHint)
    {
        for (int i = 0; i < m_OptionCount; i++)
        {
            if ((bByHint ? m_GameOption[i].selectionHint : m_GameOption[i].selectionID) == value)
            {
                return i;
            }
        }
        return -1;
    }

    private static bool Select(int index, uint data)
    {
        if (index < 0 || index >= m_OptionCount)
        {
            return false;
        }
        TwilightLib.SelectGameOption(m_GameOption[index].selectionID, m_GameOption[index].selectionHint, data);
        return true;
    }
}
