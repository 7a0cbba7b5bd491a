/// <summary>
/// Holds the save file name template, which takes a slot, and its search pattern.
/// </summary>
public static class Constants
{
    public static string SAVE_FILE_NAME = "/gamesave{0}.dat";
    public static string SAVE_FILE_PATTERN = "gamesave*.dat";
}
