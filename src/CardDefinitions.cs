/*
 * Card numbers of the cards whose effects stay in play, and the offset between a card's number and
 * its instance ID.
 */
public class CardDefinitions
{
    public enum ECardIDs
    {
        LOCAL_ECARD_Vietnam_Revolts = 9,
        LOCAL_ECARD_Containment = 25,
        LOCAL_ECARD_Red_Scare_Purge = 31,
        LOCAL_ECARD_Cuban_Missile_Crisis = 40,
        LOCAL_ECARD_Nuclear_Subs = 41,
        LOCAL_ECARD_Quagmire = 42,
        LOCAL_ECARD_Bear_Trap = 44,
        LOCAL_ECARD_We_Will_Bury_You = 50,
        LOCAL_ECARD_Brezhnev = 51,
        LOCAL_ECARD_Flower_Power = 59,
        LOCAL_ECARD_Norad = 106,
        LOCAL_ECARD_Yuri_and_Samantha = 109
    }

    public enum ECardOffset
    {
        CARD_DEFINE_ECARD_OFFSET = 100
    }
}
