/// <summary>
/// Names the two day-night switches: change to day or change to night.
/// </summary>
public enum DayNightChangeType
{
    ChangeDay,
    ChangeNight
}
