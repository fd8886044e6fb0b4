/*
 * The superpower a card belongs to.
 */
public class TwilightCardDefinition
{
    public enum ECardFaction
    {
        E_CARDFACTION_USSR,
        E_CARDFACTION_USA
    }
}
