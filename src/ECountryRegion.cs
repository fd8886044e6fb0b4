/*
 * The map region a country lies in.
 */
public enum ECountryRegion
{
    ECR_EUROPE,
    ECR_MIDDLE_EAST,
    ECR_ASIA,
    ECR_AFRICA,
    ECR_CENTRAL_AMERICA,
    ECR_SOUTH_AMERICA,
    ECR_SUPERPOWER
}
