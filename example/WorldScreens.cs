// The host part: screen prefabs (see ScreenPrefabs).
public static class WorldScreens
{
    public static void Register()
    {
    }
}
