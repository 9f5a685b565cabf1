/*
 * Wraps Unity's Social API behind one static instance. Login stores the authentication result in
 * GameManager.isLoginGPGS, ReportScore posts a score, and LoadFromCloud calls back at once.
 */
using System;
using UnityEngine;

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
        Social.localUser.Authenticate((bool success) =>
        {
            GameManager.Get().isLoginGPGS = success;
        });
    }

    public void ReportScore(long score, TYPE type)
    {
        // The leaderboard id is the enum name, such as GODOFSOM, and the outcome is ignored.
        Social.ReportScore(score, type.ToString(), (bool success) => { });
    }

    // Social keeps no saved games: there is never anything to load.
    public void LoadFromCloud(Action<string> callback, SAVE_TYPE type)
    {
        callback(string.Empty);
    }
}
