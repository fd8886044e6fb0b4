/*
 * A country on the map, or a temporary copy of one on a popup, with the influence and stability it
 * shows. The definitions table holds the map's countries by definition index (1-84), then the two
 * superpowers and China; index 0 is no country.
 */
using UnityEngine;

/// <summary>
/// A MonoBehaviour that only stores what it is told: the three int fields start at 0 and change
/// only through direct writes or the two setters below, and none of its own methods read them back.
/// The static table and the lookups are shared by every instance and need no scene object.
/// </summary>
public class Country : MonoBehaviour
{
    /// <summary>
    /// Public and null until assigned; when a Country is built through Scene's wiring, this field
    /// gets a child object named "m_adjacentGlow" carrying a UI Image, but the copies made by
    /// CreateTemporaryCountry are never wired and keep it unset.
    /// </summary>
    public GameObject m_adjacentGlow;
    /// <summary>
    /// Influence counts per side, with no clamp or range check; Program reads both after the coup
    /// result is shown to print the country's state.
    /// </summary>
    public int m_InfluenceUSSR;
    public int m_InfluenceUSA;
    /// <summary>
    /// Stability as shown, seeded from the table by CreateTemporaryCountry and replaceable through
    /// SetStabilityValue.
    /// </summary>
    public int m_Stability;

    /// <summary>
    /// Static and built once for the type, so every country shares it; the array position is the
    /// definition index, so the 88 entries give indices 0 to 87, with USA at 85, USSR at 86 and
    /// China at 87. Scene sizes TempCountryManager's flag array to the same 88 and names each flag
    /// from index 1 up with GetCountryDisplayName, so a row added here gets no flag unless that
    /// size grows too. Each row gives the display name, the object name for copies, the region and
    /// the stability; the last three rows carry stability 0.
    /// </summary>
    private static CountryDefinition[] s_CountryDefinitions = new CountryDefinition[]
    {
        null,
        new CountryDefinition("Canada", "Country_Canada", ECountryRegion.ECR_EUROPE, 4, false, null, null),
        new CountryDefinition("UK", "Country_UK", ECountryRegion.ECR_EUROPE, 5, false, null, null),
        new CountryDefinition("Norway", "Country_Norway", ECountryRegion.ECR_EUROPE, 4, false, null, null),
        new CountryDefinition("Sweden", "Country_Sweden", ECountryRegion.ECR_EUROPE, 4, false, null, null),
        new CountryDefinition("Finland", "Country_Finland", ECountryRegion.ECR_EUROPE, 4, false, null, null),
        new CountryDefinition("Denmark", "Country_Denmark", ECountryRegion.ECR_EUROPE, 3, false, null, null),
        new CountryDefinition("Benelux", "Country_Benelux", ECountryRegion.ECR_EUROPE, 3, false, null, null),
        new CountryDefinition("France", "Country_France", ECountryRegion.ECR_EUROPE, 3, true, null, null),
        new CountryDefinition("West Germany", "Country_WestGermany", ECountryRegion.ECR_EUROPE, 4, true, null, null),
        new CountryDefinition("East Germany", "Country_EastGermany", ECountryRegion.ECR_EUROPE, 3, true, null, null),
        new CountryDefinition("Poland", "Country_Poland", ECountryRegion.ECR_EUROPE, 3, true, null, null),
        new CountryDefinition("Czechoslovakia", "Country_Czechoslovakia", ECountryRegion.ECR_EUROPE, 3, false, null, null),
        new CountryDefinition("Austria", "Country_Austria", ECountryRegion.ECR_EUROPE, 4, false, null, null),
        new CountryDefinition("Hungary", "Country_Hungary", ECountryRegion.ECR_EUROPE, 3, false, null, null),
        new CountryDefinition("Yugoslavia", "Country_Yugoslavia", ECountryRegion.ECR_EUROPE, 3, false, null, null),
        new CountryDefinition("Romania", "Country_Romania", ECountryRegion.ECR_EUROPE, 3, false, null, null),
        new CountryDefinition("Bulgaria", "Country_Bulgaria", ECountryRegion.ECR_EUROPE, 3, false, null, null),
        new CountryDefinition("Italy", "Country_Italy", ECountryRegion.ECR_EUROPE, 2, true, null, null),
        new CountryDefinition("Greece", "Country_Greece", ECountryRegion.ECR_EUROPE, 2, false, null, null),
        new CountryDefinition("Turkey", "Country_Turkey", ECountryRegion.ECR_EUROPE, 2, false, null, null),
        new CountryDefinition("Spain/Portugal", "Country_SpainPortugal", ECountryRegion.ECR_EUROPE, 2, false, null, null),
        new CountryDefinition("Libya", "Country_Libya", ECountryRegion.ECR_MIDDLE_EAST, 2, true, null, null),
        new CountryDefinition("Egypt", "Country_Egypt", ECountryRegion.ECR_MIDDLE_EAST, 2, true, null, null),
        new CountryDefinition("Israel", "Country_Israel", ECountryRegion.ECR_MIDDLE_EAST, 4, true, null, null),
        new CountryDefinition("Lebanon", "Country_Lebanon", ECountryRegion.ECR_MIDDLE_EAST, 1, false, null, null),
        new CountryDefinition("Syria", "Country_Syria", ECountryRegion.ECR_MIDDLE_EAST, 2, false, null, null),
        new CountryDefinition("Jordan", "Country_Jordan", ECountryRegion.ECR_MIDDLE_EAST, 2, false, null, null),
        new CountryDefinition("Iraq", "Country_Iraq", ECountryRegion.ECR_MIDDLE_EAST, 3, true, null, null),
        new CountryDefinition("Iran", "Country_Iran", ECountryRegion.ECR_MIDDLE_EAST, 2, true, null, null),
        new CountryDefinition("Saudi Arabia", "Country_SaudiArabia", ECountryRegion.ECR_MIDDLE_EAST, 3, true, null, null),
        new CountryDefinition("Gulf States", "Country_GulfStates", ECountryRegion.ECR_MIDDLE_EAST, 3, false, null, null),
        new CountryDefinition("Afghanistan", "Country_Afghanistan", ECountryRegion.ECR_ASIA, 2, false, null, null),
        new CountryDefinition("Pakistan", "Country_Pakistan", ECountryRegion.ECR_ASIA, 2, true, null, null),
        new CountryDefinition("India", "Country_India", ECountryRegion.ECR_ASIA, 3, true, null, null),
        new CountryDefinition("Burma", "Country_Burma", ECountryRegion.ECR_ASIA, 2, false, null, null),
        new CountryDefinition("Laos/Cambodia", "Country_LaosCambodia", ECountryRegion.ECR_ASIA, 1, false, null, null),
        new CountryDefinition("Thailand", "Country_Thailand", ECountryRegion.ECR_ASIA, 2, true, null, null),
        new CountryDefinition("Vietnam", "Country_Vietnam", ECountryRegion.ECR_ASIA, 1, false, null, null),
        new CountryDefinition("Malaysia", "Country_Malaysia", ECountryRegion.ECR_ASIA, 2, false, null, null),
        new CountryDefinition("Indonesia", "Country_Indonesia", ECountryRegion.ECR_ASIA, 1, false, null, null),
        new CountryDefinition("Philippines", "Country_Philippines", ECountryRegion.ECR_ASIA, 2, false, null, null),
        new CountryDefinition("Australia", "Country_Australia", ECountryRegion.ECR_ASIA, 4, false, null, null),
        new CountryDefinition("Japan", "Country_Japan", ECountryRegion.ECR_ASIA, 4, true, null, null),
        new CountryDefinition("Taiwan", "Country_Taiwan", ECountryRegion.ECR_ASIA, 3, false, null, null),
        new CountryDefinition("South Korea", "Country_SouthKorea", ECountryRegion.ECR_ASIA, 3, true, null, null),
        new CountryDefinition("North Korea", "Country_NorthKorea", ECountryRegion.ECR_ASIA, 3, true, null, null),
        new CountryDefinition("Morocco", "Country_Morocco", ECountryRegion.ECR_AFRICA, 3, false, null, null),
        new CountryDefinition("Algeria", "Country_Algeria", ECountryRegion.ECR_AFRICA, 2, true, null, null),
        new CountryDefinition("Tunisia", "Country_Tunisia", ECountryRegion.ECR_AFRICA, 2, false, null, null),
        new CountryDefinition("West African States", "Country_WestAfricanStates", ECountryRegion.ECR_AFRICA, 2, false, null, null),
        new CountryDefinition("Saharan States", "Country_SaharanStates", ECountryRegion.ECR_AFRICA, 1, false, null, null),
        new CountryDefinition("Sudan", "Country_Sudan", ECountryRegion.ECR_AFRICA, 1, false, null, null),
        new CountryDefinition("Ivory Coast", "Country_IvoryCoast", ECountryRegion.ECR_AFRICA, 2, false, null, null),
        new CountryDefinition("Nigeria", "Country_Nigeria", ECountryRegion.ECR_AFRICA, 1, true, null, null),
        new CountryDefinition("Ethiopia", "Country_Ethiopia", ECountryRegion.ECR_AFRICA, 1, false, null, null),
        new CountryDefinition("Somalia", "Country_Somalia", ECountryRegion.ECR_AFRICA, 2, false, null, null),
        new CountryDefinition("Cameroon", "Country_Cameroon", ECountryRegion.ECR_AFRICA, 1, false, null, null),
        new CountryDefinition("Zaire", "Country_Zaire", ECountryRegion.ECR_AFRICA, 1, true, null, null),
        new CountryDefinition("Kenya", "Country_Kenya", ECountryRegion.ECR_AFRICA, 2, false, null, null),
        new CountryDefinition("Angola", "Country_Angola", ECountryRegion.ECR_AFRICA, 1, true, null, null),
        new CountryDefinition("Southeast African States", "Country_SoutheastAfricanStates", ECountryRegion.ECR_AFRICA, 1, false, null, null),
        new CountryDefinition("Zimbabwe", "Country_Zimbabwe", ECountryRegion.ECR_AFRICA, 1, false, null, null),
        new CountryDefinition("Botswana", "Country_Botswana", ECountryRegion.ECR_AFRICA, 2, false, null, null),
        new CountryDefinition("South Africa", "Country_SouthAfrica", ECountryRegion.ECR_AFRICA, 3, true, null, null),
        new CountryDefinition("Mexico", "Country_Mexico", ECountryRegion.ECR_CENTRAL_AMERICA, 2, true, null, null),
        new CountryDefinition("Cuba", "Country_Cuba", ECountryRegion.ECR_CENTRAL_AMERICA, 3, true, null, null),
        new CountryDefinition("Guatemala", "Country_Guatemala", ECountryRegion.ECR_CENTRAL_AMERICA, 1, false, null, null),
        new CountryDefinition("El Salvador", "Country_ElSalvador", ECountryRegion.ECR_CENTRAL_AMERICA, 1, false, null, null),
        new CountryDefinition("Honduras", "Country_Honduras", ECountryRegion.ECR_CENTRAL_AMERICA, 2, false, null, null),
        new CountryDefinition("Nicaragua", "Country_Nicaragua", ECountryRegion.ECR_CENTRAL_AMERICA, 1, false, null, null),
        new CountryDefinition("Costa Rica", "Country_CostaRica", ECountryRegion.ECR_CENTRAL_AMERICA, 3, false, null, null),
        new CountryDefinition("Panama", "Country_Panama", ECountryRegion.ECR_CENTRAL_AMERICA, 2, true, null, null),
        new CountryDefinition("Haiti", "Country_Haiti", ECountryRegion.ECR_CENTRAL_AMERICA, 1, false, null, null),
        new CountryDefinition("Dominican Republic", "Country_DominicanRepublic", ECountryRegion.ECR_CENTRAL_AMERICA, 1, false, null, null),
        new CountryDefinition("Venezuela", "Country_Venezuela", ECountryRegion.ECR_SOUTH_AMERICA, 2, true, null, null),
        new CountryDefinition("Colombia", "Country_Colombia", ECountryRegion.ECR_SOUTH_AMERICA, 1, false, null, null),
        new CountryDefinition("Ecuador", "Country_Ecuador", ECountryRegion.ECR_SOUTH_AMERICA, 2, false, null, null),
        new CountryDefinition("Peru", "Country_Peru", ECountryRegion.ECR_SOUTH_AMERICA, 2, false, null, null),
        new CountryDefinition("Bolivia", "Country_Bolivia", ECountryRegion.ECR_SOUTH_AMERICA, 2, false, null, null),
        new CountryDefinition("Brazil", "Country_Brazil", ECountryRegion.ECR_SOUTH_AMERICA, 2, true, null, null),
        new CountryDefinition("Paraguay", "Country_Paraguay", ECountryRegion.ECR_SOUTH_AMERICA, 2, false, null, null),
        new CountryDefinition("Chile", "Country_Chile", ECountryRegion.ECR_SOUTH_AMERICA, 3, true, null, null),
        new CountryDefinition("Argentina", "Country_Argentina", ECountryRegion.ECR_SOUTH_AMERICA, 2, true, null, null),
        new CountryDefinition("Uruguay", "Country_Uruguay", ECountryRegion.ECR_SOUTH_AMERICA, 2, false, null, null),
        new CountryDefinition("USA", "Country_USA", ECountryRegion.ECR_SUPERPOWER, 0, false, null, null),
        new CountryDefinition("USSR", "Country_USSR", ECountryRegion.ECR_SUPERPOWER, 0, false, null, null),
        new CountryDefinition("China", "Country_China", ECountryRegion.ECR_ASIA, 0, false, null, null)
    };

    /// <summary>
    /// The country's name, or an empty string for no country.
    /// </summary>
    public static string GetCountryDisplayName(int countryDefIndex)
    {
        // Goes through GetDefinition so that 0, negative and too-large indices all end as an empty
        // string instead of an index error; for example 29 yields "Iran", the name Program prints
        // beside the option it sent, and 88 yields "".
        CountryDefinition definition = GetDefinition(countryDefIndex);
        return definition == null ? string.Empty : definition.CountryName;
    }

    /// <summary>
    /// A new copy of the country, showing its printed stability and no influence, or null for no
    /// country.
    /// </summary>
    public static GameObject CreateTemporaryCountry(int countryDefIndex)
    {
        // Same bounds rule as GetCountryDisplayName: any index outside 1 to 87 returns null before
        // any object is made.
        CountryDefinition definition = GetDefinition(countryDefIndex);
        if (definition == null)
        {
            return null;
        }
        // The object takes the row's prefab name, not its display name, so index 29 gives an
        // object called "Country_Iran", the name Program's path lookup under the coup popup's
        // result locator expects. It is created with no parent, so the caller has to place it.
        GameObject countryObject = new GameObject(definition.PrefabName);
        // Only a Country component is added: no flag, sprite or glow object, and both influence
        // fields stay 0 until SetInfluence is called.
        Country country = countryObject.AddComponent<Country>();
        // Copies the printed stability, e.g. 2 for Iran, 4 for Canada and 0 for USA, USSR and
        // China; later changes go through SetStabilityValue.
        country.m_Stability = definition.Stability;
        return countryObject;
    }

    /// <summary>
    /// Overwrites both sides at once in USSR, USA order, the same order as the coup state's
    /// before-influence fields; values are stored as given, so negative or large counts pass
    /// through unchanged.
    /// </summary>
    public void SetInfluence(int influenceUSSR, int influenceUSA)
    {
        m_InfluenceUSSR = influenceUSSR;
        m_InfluenceUSA = influenceUSA;
    }

    /// <summary>
    /// Replaces the shown stability without touching the table, so other copies of the same country
    /// keep their printed value.
    /// </summary>
    public void SetStabilityValue(int stability)
    {
        m_Stability = stability;
    }

    /// <summary>
    /// The one gate for table reads: the index must be greater than 0 and less than the table
    /// length, 88.
    /// </summary>
    private static CountryDefinition GetDefinition(int countryDefIndex)
    {
        // The lower bound turns negatives and the null slot 0 into null by the same path; the
        // upper bound follows the array length, so rows appended to the table become valid with no
        // change here.
        return countryDefIndex > 0 && countryDefIndex < s_CountryDefinitions.Length ? s_CountryDefinitions[countryDefIndex] : null;
    }
}
