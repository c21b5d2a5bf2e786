using System.Collections.Generic;
using System.IO;
using Zenletia.Support;
using UnityEngine;

/// <summary>
/// Movie.
/// </summary>
public enum MovieType
{
    INTRO = 0,
    INTRO_MUTE = 1,
    BOSS,
    BOSS_MUTE,
}

/// <summary>
/// Movie manager.
/// </summary>
public class MovieManager
{
    /// <summary>
    /// The movie filename dic.
    /// </summary>
    private static Dictionary<MovieType, string> movieFilenameDic;

    /// <summary>
    /// Initializes the <see cref="MovieManager"/> class.
    /// </summary>
    static MovieManager()
    {
        // 무비타입에 따른 비디오 파일명을 셋팅합니다.
        Dictionary<MovieType, string> d = new Dictionary<MovieType, string>();

        // Each format takes {0} as the version and {1} as "_mute" or empty. For example, version 3
        // muted gives "introMovie_3_mute.mp4". The mute types share a format string with their
        // voiced types.
        d.Add(MovieType.INTRO, "introMovie_{0}{1}.mp4");
        d.Add(MovieType.INTRO_MUTE, "introMovie_{0}{1}.mp4");
        d.Add(MovieType.BOSS, "bossMovie{0}{1}.mp4");
        d.Add(MovieType.BOSS_MUTE, "bossMovie{0}{1}.mp4");

        movieFilenameDic = d;
    }

    /// <summary>
    /// Movies the version.
    /// </summary>
    /// <returns>The version.</returns>
    /// <param name="type">Type.</param>
    public static string MovieVersion(MovieType type)
    {
        switch (type)
        {
            case MovieType.INTRO:
            case MovieType.INTRO_MUTE:
                // Uses the in-memory version when there is one, and otherwise falls back to the
                // version saved in PlayerPrefs. Boss movies have no version, so the result is
                // "bossMovie.mp4" or "bossMovie_mute.mp4".
                return string.IsNullOrEmpty(SharedData.instance.introMovieVersion) ? PlayerPrefs.GetString("introMovieVersion") : SharedData.instance.introMovieVersion;

            case MovieType.BOSS:
            case MovieType.BOSS_MUTE:
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Movies the filename.
    /// </summary>
    /// <returns>The filename.</returns>
    /// <param name="type">Type.</param>
    public static string MovieFilename(MovieType type)
    {
        if (type == MovieType.INTRO_MUTE || type == MovieType.BOSS_MUTE)
        {
            return string.Format(movieFilenameDic[type], MovieVersion(type), "_mute");
        }
        else
        {
            return string.Format(movieFilenameDic[type], MovieVersion(type), string.Empty);
        }
    }

    /// <summary>
    /// Movies the path.
    /// </summary>
    /// <returns>The path.</returns>
    /// <param name="type">Type.</param>
    public static string MoviePath(MovieType type)
    {
        // Movies are read from persistentDataPath, not from bundled assets, so they must already
        // have been downloaded there.
        return Application.persistentDataPath + "/" + MovieFilename(type);
    }

    /// <summary>
    /// Existing the movie.
    /// </summary>
    /// <returns><c>true</c>, if movie was existed, <c>false</c> otherwise.</returns>
    /// <param name="type">Type.</param>
    public static bool ExistMovie(MovieType type)
    {
        return File.Exists(MoviePath(type));
    }

    /// <summary>
    /// Plays the movie.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="movieBgColor">Movie background color.</param>
    /// <param name="mode">Mode.</param>
    public static void PlayMovie(MovieType type, Color movieBgColor, FullScreenMovieControlMode mode)
    {
        // The muted variant is chosen before the path is built, so the existence check applies to
        // the file that will actually play.
        type = ConvertMovieTypeIfMuted(type);

        string moviePath = MoviePath(type);

        // Does nothing at all if the file is absent.
        if (!string.IsNullOrEmpty(moviePath) && ExistMovie(type))
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                moviePath = "file://" + moviePath;
            }

            Handheld.PlayFullScreenMovie(moviePath, movieBgColor, mode);
        }
    }

    /// <summary>
    /// Converts the type of the movie if muted.
    /// </summary>
    /// <returns>The movie type if muted.</returns>
    /// <param name="type">Type.</param>
    private static MovieType ConvertMovieTypeIfMuted(MovieType type)
    {
        // Either sound setting being off selects the mute movie. bool.Parse throws if a stored
        // value is not "True" or "False".
        if (!bool.Parse(PlayerPrefs.GetString("soundEffectEnable", "True")) || !bool.Parse(PlayerPrefs.GetString("bgmEnable", "True")))
        {
            switch (type)
            {
                case MovieType.INTRO:
                    return MovieType.INTRO_MUTE;

                case MovieType.BOSS:
                    return MovieType.BOSS_MUTE;
            }
        }

        return type;
    }
}
