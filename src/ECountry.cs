/*
 * Map countries by index, as CountryDefinition's neighbour lists name them; nothing reads those
 * lists, so no country is named here.
 */
public enum ECountry
{
}
