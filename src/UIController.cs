/*
 * Drives the in-game UI: level labels, an animated progress bar, the game-over and main dialogs,
 * and a looping promo video. While enabled it listens to PlayerController's level-info and
 * level-bar events. A lose status opens the game-over dialog, and any other status saves the next
 * level and asks LevelManager to build it. Bar progress lives in fillAmount and is animated by one
 * coroutine at a time, whose handle lets other steps stop it and reset the bar. When
 * Prefences.IsVideoOn is set, a coroutine plays the downloaded video file in a loop until the
 * player holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class UIController : MonoBehaviour
{
    public GameObject HoldImage;
    public GameObject GameOverDialog;
    public Text currentLevel;
    public Text nextLevel;
    public Image fillImage;

    /// <summary>
    /// Level assumed when none is saved yet, so a first run shows 1 and 2.
    /// </summary>
    private const int START_LEVEL = 1;

    /// <summary>
    /// Animated bar progress in the same units as the totals passed to UpdateLevelBar; carried
    /// between fills and reset to 0 on a level change, restart or return home.
    /// </summary>
    private float fillAmount = 0;

    public RawImage image;
    public Text GameName;

    public GameObject MyVideoObject;
    public GameObject MainDialog;
    private VideoPlayer videoPlayer;
    string subject = "Stack Ball Fall";
    string body = "https://play.google.com/store/apps/details?id=com.renlero.stackballfall";

    /// <summary>
    /// Handle of the running fill coroutine, kept so a new target or a level change can stop it
    /// first.
    /// </summary>
    private Coroutine StopFillLevelBar;
    /// <summary>
    /// Handle of the latest video loop pass; each pass replaces it, so Update stops the current
    /// one.
    /// </summary>
    private Coroutine StopVideo;


    void OnEnable()
    {
        currentLevel.text = PlayerPrefs.GetInt(Prefences.CURRENT_LEVEL, START_LEVEL).ToString();
        nextLevel.text = (PlayerPrefs.GetInt(Prefences.CURRENT_LEVEL, START_LEVEL) + 1).ToString();

        //Video
        GameName.text = Prefences.MyVideoInfo.title;


        // Removed again in OnDisable, so each enable adds one handler.
        PlayerController.UpdateLevelInfo += UpdateLevelInfo;
        PlayerController.UpdateLevelBar += UpdateLevelBar;

        if (Prefences.IsVideoOn)
        {
            MyVideoObject.SetActive(true);
            StopVideo = StartCoroutine(playVideo());
        }
        else
        {
            MyVideoObject.SetActive(false);
        }

    }

    void OnDisable()
    {
        PlayerController.UpdateLevelInfo -= UpdateLevelInfo;
        PlayerController.UpdateLevelBar -= UpdateLevelBar;
    }


    /// <summary>
    /// Once the player holds, the overlay and video are hidden and the video and its loop coroutine
    /// are stopped.
    /// </summary>
    void Update()
    {
        // Runs every frame while hold is true; the null check skips stopping when no video was
        // started, since videoPlayer is only created by playVideo.
        if (PlayerController.hold)
        {
            HoldImage.SetActive(false);
            MyVideoObject.SetActive(false);
            if(StopVideo != null)
            {
                StopCoroutine(StopVideo);
                videoPlayer.Stop();
            }

        }
    }


    void UpdateLevelInfo(string status)
    {
        // A level change cancels an unfinished fill and empties the bar before the result is
        // shown.
        if (StopFillLevelBar != null)
        {
            StopCoroutine(StopFillLevelBar);
            fillAmount = 0;
            fillImage.fillAmount = 0;
        }
        if (status == Prefences.LOSE)
        {
            GameOverDialog.SetActive(true);
        }
        else
        {
            GameStatus();
        }

    }

    void GameStatus()
    {
        // Stops every coroutine on this component, including the fill and the video loop, before
        // advancing.
        StopAllCoroutines();
        fillAmount = 0;
        fillImage.fillAmount = 0;
        // Example: saved level 4 becomes 5 and the labels show 5 and 6; with nothing saved, 1
        // becomes 2.
        int level_point = PlayerPrefs.GetInt(Prefences.CURRENT_LEVEL, START_LEVEL);
        level_point += 1;
        PlayerPrefs.SetInt(Prefences.CURRENT_LEVEL, level_point);
        currentLevel.text = PlayerPrefs.GetInt(Prefences.CURRENT_LEVEL, START_LEVEL).ToString();
        nextLevel.text = (PlayerPrefs.GetInt(Prefences.CURRENT_LEVEL, START_LEVEL) + 1).ToString();
        LevelManager.Instance.InstantiateLevel();
    }

    /// <summary>
    /// Resets the bar, rebuilds the level, restarts the player, then hides the game-over dialog;
    /// the saved level is not advanced here.
    /// </summary>
    public void RestartGame()
    {
        fillAmount = 0;
        fillImage.fillAmount = 0;
        if (StopFillLevelBar != null)
        {
            StopCoroutine(StopFillLevelBar);
        }
        LevelManager.Instance.InstantiateLevel();
        PlayerController.Instance.ReStartMyGame();
        GameOverDialog.SetActive(false);
    }

  
    void UpdateLevelBar(float fillAmount, float totalAmount)
    {
        // Only one fill runs at a time: a new target stops the previous fill, and the new one
        // continues from the current fillAmount rather than from zero.
        if(StopFillLevelBar == null)
        {
            StopFillLevelBar = StartCoroutine(FillLevelBar(fillAmount, totalAmount));
        }
        else
        {
            StopCoroutine(StopFillLevelBar);
            StopFillLevelBar = StartCoroutine(FillLevelBar(fillAmount, totalAmount));
        }
     
    }

    IEnumerator FillLevelBar(float fillAmount, float totalAmount)
    {
        // The parameters shadow the fields, so this.fillAmount is the stored progress. It grows 8
        // units per second until it reaches the target; from 0 to a target of 4 with a total of 10
        // takes about 0.5 s and ends near 0.4, slightly past it because the last step can
        // overshoot.
        while (this.fillAmount < fillAmount)
        {
            this.fillAmount += Time.deltaTime * 8;
            fillImage.fillAmount = this.fillAmount / totalAmount;
            yield return null;
        }
    }

    public void GameOver()
    {
        Application.Quit();
    }

    public void Rate()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.renlero.stackballfall");
    }
    /// <summary>
    /// Builds an Android send intent of plain text carrying subject and body and starts it from the
    /// current Unity activity through the Android Java bridge.
    /// </summary>
    public void Share()
    {

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);

    }

    IEnumerator playVideo(bool firstRun = true)
    {
        Debug.Log("corountine start");

        // Only the first pass builds the player: a child object with a VideoPlayer and an
        // AudioSource, audio track 0 routed to that source, reading the file ServerController
        // saved under the persistent data path.
        if (firstRun)
        {
            GameObject go1 = new GameObject("VP");
            go1.transform.SetParent(this.transform);

            videoPlayer = go1.AddComponent<VideoPlayer>();
            AudioSource audioSource = go1.AddComponent<AudioSource>();

            videoPlayer.playOnAwake = false;
            audioSource.playOnAwake = false;

            videoPlayer.source = VideoSource.Url;
            videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;

            videoPlayer.EnableAudioTrack(0, true);
            videoPlayer.SetTargetAudioSource(0, audioSource);
            videoPlayer.url = Application.persistentDataPath + Prefences.FILE_NAME;
        }
    


        videoPlayer.Prepare();


        // Waits a frame at a time until preparation finishes, then shows the player's texture in
        // the raw image.
        while (!videoPlayer.isPrepared)
        {
            yield return null;
        }

        image.texture = videoPlayer.texture;

        videoPlayer.Play();


        while (videoPlayer.isPlaying)
        {
            
            yield return null;
        }


        // When playback ends, a new pass reuses the same player so the video repeats, and the
        // handle is updated for Update to stop.
        StopVideo = StartCoroutine(playVideo(false));

    }

    /// <summary>
    /// Appends the advertised package name to the store URL's id parameter.
    /// </summary>
    public void VideoLink()
    {
        string url= "https://play.google.com/store/apps/details?id=";
        Application.OpenURL(url+Prefences.MyVideoInfo.package_name);
    }

    /// <summary>
    /// Hides the start dialog, hold overlay and video, then restarts the player; the video
    /// coroutine is left running until Update sees hold.
    /// </summary>
    public void StartMyGame()
    {
        MainDialog.SetActive(false);
        HoldImage.SetActive(false);
        MyVideoObject.SetActive(false);
        PlayerController.Instance.ReStartMyGame();

    }


    /// <summary>
    /// Returns to the main dialog: resets the bar, rebuilds the level behind it, and hides the
    /// game-over dialog.
    /// </summary>
    public void Home()
    {
        fillAmount = 0;
        fillImage.fillAmount = 0;
        if (StopFillLevelBar != null)
        {
            StopCoroutine(StopFillLevelBar);
        }
        MainDialog.SetActive(true);
        LevelManager.Instance.InstantiateLevel();
        GameOverDialog.SetActive(false);

    }



}
