/// <summary>
/// Analytics 
/// </summary>
public enum AnalyticsGender
{
    Male,
    Female,
    /// <summary>
    /// The fallback used when a player's gender is not known.
    /// </summary>
    Unknow,
    male = Male
}
