/*
 * Card numbers as printed on the cards; a card's instance ID is its number plus 100.
 */
public enum ECard
{
    WARSAWPACTFORMED = 16,
    OLYMPICGAMES = 20,
    SUMMIT = 45,
    SOUTHAFRICANUNREST = 53,
    CHERNOBYL = 94,
    WARGAMES = 100
}
