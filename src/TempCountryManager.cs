/*
 * Holds the flag sprites, each named after its country.
 */
using UnityEngine;

public class TempCountryManager : MonoBehaviour
{
    public Sprite[] m_Flags;

    public Sprite GetFlag(string countryName)
    {
        return System.Array.Find(m_Flags, flag => flag != null && flag.name == countryName);
    }
}
