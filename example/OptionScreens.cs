// The host part: screen prefabs (see ScreenPrefabs).
public static class OptionScreens
{
    public static void Register()
    {
    }
}
