/*
 * Holds one map country's fixed data: name, prefab name, region, stability, battleground flag,
 * neighbours and map position, with its fields in sequential layout.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public class CountryDefinition
{
	public CountryDefinition(string name, string prefabName, ECountryRegion region, int stability, bool isBattleground, ECountry[] adjacent_countries, float[] map_position)
	{
		this.CountryName = name;
		this.PrefabName = prefabName;
		this.Region = region;
		this.Stability = stability;
		this.bIsBattleground = isBattleground;
		// The arrays are stored by reference, so later changes to the caller's arrays show up
		// here.
		this.AdjacentCountries = adjacent_countries;
		this.MapPosition = map_position;
	}

	public string CountryName;
	public string PrefabName;

	public ECountryRegion Region;
	
	public int Stability;
	public bool bIsBattleground;
	
	public ECountry[] AdjacentCountries;

	public float [] MapPosition;
}
