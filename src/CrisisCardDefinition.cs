/*
 * Pairs a crisis card number with its faction; the fields are laid out in declaration order when
 * marshalled.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public class CrisisCardDefinition
{
	public CrisisCardDefinition(int crisisCardNumber, TwilightCardDefinition.ECardFaction crisisCardFaction)
	{
		m_CrisisCardNumber = crisisCardNumber;
		m_CrisisCardFaction = crisisCardFaction;
	}

	public int m_CrisisCardNumber;
    public TwilightCardDefinition.ECardFaction m_CrisisCardFaction;
}
