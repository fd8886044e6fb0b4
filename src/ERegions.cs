/*
 * Scoring regions, in the order of their option hints (41089 Europe to 41094 South America).
 */
public enum ERegions
{
    ER_EUROPE = 0,
    ER_ASIA = 1,
    ER_MIDDLE_EAST = 2,
    ER_SOUTH_AMERICA = 5
}
