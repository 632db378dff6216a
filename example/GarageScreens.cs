// The host part: screen prefabs (see ScreenPrefabs).
public static class GarageScreens
{
    public static void Register()
    {
    }
}
