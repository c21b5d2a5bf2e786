/*
 * Runs a splash sequence. Awake plays a full-screen movie, then a coroutine moves straight to the
 * final state, which plays the intro movie if present and loads the Intro scene. ChangeState
 * activates the child named after the new state and deactivates the one named after the old state.
 * In the two timed states, Update counts down a one-second timer and advances to the next state.
 */
using UnityEngine;
using System.Collections;


public class CI : MonoBehaviour
{
    private SplashState splashState;
    private float remainTime;
    private readonly float SPLASH_LIFE_TIME = 1.0f;

    /// <summary>
    /// Background colour for the first movie, built from 0–255 RGB values divided by 255.
    /// </summary>
    readonly Color kakaoColor = new Color(251.0f / 255, 225.0f / 255, 0.0f / 255);

    enum SplashState
    {
        KAKAO_MOVIE,
        KAKAO_FRIENDS,
        VALVADOR_KAKAO_GAMES,
        FRIENDS_MOVIE
    }

    void Awake()
    {
        // PlayFullScreenMovie pauses the player while the movie plays, so the coroutine started
        // next only runs on afterwards.
        Handheld.PlayFullScreenMovie("fg_H_720 1280.mp4", kakaoColor, FullScreenMovieControlMode.Hidden);

        StartCoroutine("WaitForMovie");        
    }

    private IEnumerator WaitForMovie()
    {
        yield return new WaitForEndOfFrame();

        ChangeState(SplashState.FRIENDS_MOVIE);
    }

    private void ChangeState(SplashState state)
    {
        // When entering the final state, the previous child is not deactivated and stays visible
        // while the intro movie is prepared.
        if (state != SplashState.FRIENDS_MOVIE && transform.Find(splashState.ToString()) != null) 
        {
            transform.Find(splashState.ToString()).gameObject.SetActive(false);
        }

        splashState = state;
        if (transform.Find(splashState.ToString()) != null) 
        {
            transform.Find(splashState.ToString()).gameObject.SetActive(true);
        }

        // The timer is reset on every change, but only the two timed states in Update read it.
        remainTime = SPLASH_LIFE_TIME;

        if (state == SplashState.FRIENDS_MOVIE) 
        {
            StartCoroutine("ShowFriendsMovie");
        }
    }

    private IEnumerator ShowFriendsMovie()
    {
        MovieType introMovieType = MovieType.INTRO;

        // The settings are stored as "True"/"False" strings, and a missing key counts as enabled.
        // If either sound setting is off, the muted intro is used.
        if (!bool.Parse(PlayerPrefs.GetString("soundEffectEnable", "True")) || !bool.Parse(PlayerPrefs.GetString("bgmEnable", "True")))
        {
            introMovieType = MovieType.INTRO_MUTE;
        }

        string introMovieVersion = MovieManager.MovieVersion(introMovieType);
        string introMoviePath = MovieManager.MoviePath(introMovieType);
        Zenletia.Support.Constant.introMovieExist = MovieManager.ExistMovie(introMovieType);

        yield return new WaitForEndOfFrame();

        // All three checks must pass. Otherwise no movie plays and the Intro scene loads straight
        // away.
        if (!string.IsNullOrEmpty(introMovieVersion) && Zenletia.Support.Constant.introMovieExist && !string.IsNullOrEmpty(introMoviePath))
        {
            MovieManager.PlayMovie(introMovieType, Color.white, FullScreenMovieControlMode.CancelOnInput);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }

        Application.LoadLevel("Intro");
    }

    void Update()
    {
        switch (splashState)
        {
            // This state has no timer. It only ends when ChangeState is called.
            case SplashState.KAKAO_MOVIE:
                break;

            case SplashState.KAKAO_FRIENDS:
                // At 60 fps, deltaTime is about 0.0167, so the one-second timer drops below zero
                // after roughly 60 frames and the next state starts.
                remainTime -= Time.deltaTime;
                if (remainTime < 0.0f)
                {                    
                    ChangeState(SplashState.VALVADOR_KAKAO_GAMES);
                }

                break;
            case SplashState.VALVADOR_KAKAO_GAMES:
                remainTime -= Time.deltaTime;
                if (remainTime < 0.0f)
                {
                    ChangeState(SplashState.FRIENDS_MOVIE);
                }

                break;
        }
    }
}
