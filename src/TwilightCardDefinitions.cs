/*
 * The printed titles of the deck's cards 1-110 by card number; an asterisk marks a card removed
 * from the game once its event is played.
 */
public class TwilightCardDefinitions
{
    /// <summary>
    /// Entry 0 is a placeholder that GetCardName never returns, so card number n reads entry n
    /// directly and the array holds 111 entries for the 110 cards. A new card must be appended at
    /// the index equal to its number, or every later title shifts. Titles keep their asterisk and
    /// escaped quotes, so a caller gets, for example, "Fidel*" for card 8.
    /// </summary>
    private static readonly string[] s_CardNames = new string[]
    {
        "",
        "Asia Scoring", "Europe Scoring", "Middle East Scoring", "Duck and Cover", "Five Year Plan",
        "The China Card", "Socialist Governments", "Fidel*", "Vietnam Revolts*", "Blockade*",
        "Korean War*", "Romanian Abdication*", "Arab-Israeli War", "COMECON*", "Nasser*",
        "Warsaw Pact Formed*", "De Gaulle Leads France*", "Captured Nazi Scientist*", "Truman Doctrine*", "Olympic Games",
        "NATO*", "Independent Reds*", "Marshall Plan*", "Indo-Pakistani War", "Containment*",
        "CIA Created*", "US/Japan Mutual Defense Pact*", "Suez Crisis*", "East European Unrest", "Decolonization",
        "Red Scare/Purge", "UN Intervention", "De-Stalinization*", "Nuclear Test Ban", "Formosan Resolution*",
        "Brush War", "Central America Scoring", "Southeast Asia Scoring*", "Arms Race", "Cuban Missile Crisis*",
        "Nuclear Subs*", "Quagmire*", "SALT Negotiations*", "Bear Trap*", "Summit",
        "How I Learned to Stop Worrying*", "Junta", "Kitchen Debates*", "Missile Envy", "\"We Will Bury You\"*",
        "Brezhnev Doctrine*", "Portuguese Empire Crumbles*", "South African Unrest", "Allende*", "Willy Brandt*",
        "Muslim Revolution", "ABM Treaty", "Cultural Revolution*", "Flower Power*", "U2 Incident*",
        "OPEC", "\"Lone Gunman\"*", "Colonial Rear Guards", "Panama Canal Returned*", "Camp David Accords*",
        "Puppet Governments*", "Grain Sales to Soviets", "John Paul II Elected Pope*", "Latin American Death Squads", "OAS Founded*",
        "Nixon Plays the China Card*", "Sadat Expels Soviets*", "Shuttle Diplomacy", "The Voice of America", "Liberation Theology",
        "Ussuri River Skirmish*", "\"Ask Not What Your Country Can Do For You\"*", "Alliance for Progress*", "Africa Scoring", "\"One Small Step\"",
        "South America Scoring", "Iranian Hostage Crisis*", "The Iron Lady*", "Reagan Bombs Libya*", "Star Wars*",
        "North Sea Oil*", "The Reformer*", "Marine Barracks Bombing*", "Soviets Shoot Down KAL-007*", "Glasnost*",
        "Ortega Elected in Nicaragua*", "Terrorism", "Iran-Contra Scandal*", "Chernobyl*", "Latin American Debt Crisis",
        "Tear Down this Wall*", "\"An Evil Empire\"*", "Aldrich Ames Remix*", "Pershing II Deployed*", "Wargames*",
        "Solidarity*", "Iran-Iraq War*", "Defectors", "The Cambridge Five", "Special Relationship",
        "NORAD*", "Che", "Our Man in Tehran*", "Yuri and Samantha*", "AWACS Sale to Saudis*"
    };

    /// <summary>
    /// The card's title, or an empty string for a number outside the deck.
    /// </summary>
    public static string GetCardName(int cardNumber)
    {
        // Both bounds are checked before indexing, so no card number can throw. For example, 6
        // gives "The China Card", while 0, -3 or 111 give an empty string. Callers holding a card
        // object's instance ID must pass the card number instead; TwilightCard.DefinitionIndex
        // subtracts the offset to get it.
        return cardNumber > 0 && cardNumber < s_CardNames.Length ? s_CardNames[cardNumber] : string.Empty;
    }
}
