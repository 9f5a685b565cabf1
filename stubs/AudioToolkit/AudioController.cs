// Stand-in for the ClockStone AudioController (the real plug-in is not available): nothing is heard; the names played, volumes and playlist are kept.
using System.Collections.Generic;

public static class AudioController
{
    public static readonly List<string> Played = new List<string>();
    static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
    static string[] playlist = new string[0];
    static bool playlistPlaying;

    public static void Play(string audioID)
    {
        Played.Add(audioID);
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        volumes[name] = volume;
    }

    public static float GetCategoryVolume(string name)
    {
        float volume;
        return volumes.TryGetValue(name, out volume) ? volume : 1f;
    }

    public static void SetMusicPlaylist(string[] names)
    {
        playlist = names;
    }

    public static string[] GetMusicPlaylist()
    {
        return playlist;
    }

    public static void ClearPlaylist()
    {
        playlist = new string[0];
    }

    public static void PlayMusicPlaylist()
    {
        if (playlist.Length > 0)
        {
            playlistPlaying = true;
            Played.Add(playlist[0]);
        }
    }

    public static bool IsPlaylistPlaying()
    {
        return playlistPlaying;
    }
}
