using System;

public class GooglePlayServiceManager
{
    public enum TYPE
    {
        GODOFSOM,
        GODOFADVENTURE,
    }

    public enum SAVE_TYPE
    {
        SOM_Data,
    }

    private static GooglePlayServiceManager singleton = new GooglePlayServiceManager();

    public static GooglePlayServiceManager Get()
    {
        return singleton;
    }

    public void Login()
    {
    }

    public void ReportScore(long score, TYPE type)
    {
    }

    public void LoadFromCloud(Action<string> callback, SAVE_TYPE type)
    {
    }
}
