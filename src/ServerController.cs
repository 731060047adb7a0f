using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

public class ServerController : MonoBehaviour {

    private Coroutine StopSceneLoad;
    public string VideoAdsUrl = "https://app.calvavo.com/video_ads.php";

    /// <summary>
    /// Runs the download and a 3-second fallback timer side by side; the first to decide the video
    /// state loads the scene, unless a valid video response arrives before the timer's load.
    /// </summary>
    private void Start()
    {
    
        StartCoroutine(DownloadMyVideo());
        StopSceneLoad = StartCoroutine(LoadScene());

    }

    IEnumerator DownloadMyVideo()
    {
        WWW www = new WWW(VideoAdsUrl);
        yield return www;
        // On a request error nothing else happens here, leaving the fallback timer to load the
        // scene.
        if (www.error == null)
        {
            Debug.Log(www.text);
            MyVideo video = JsonUtility.FromJson<MyVideo>(www.text);

            if (video.status)
            {
                 // A valid video response cancels the fallback timer, or the scene load it started,
                 // so neither clears IsVideoOn nor loads the scene while downloading.
                 StopCoroutine(StopSceneLoad);

                Prefences.IsVideoOn = true;
                Debug.Log(video.video_url);
                WWW www_video = new WWW(video.video_url);
                yield return www_video;
                if (www_video.error == null)
                {
                    // UIController plays the file from this same path.
                    File.WriteAllBytes(Application.persistentDataPath + Prefences.FILE_NAME, www_video.bytes);
                    Prefences.MyVideoInfo.package_name = video.package_name;
                    Prefences.MyVideoInfo.title = video.title;
                    

                    StartCoroutine(loadMyScene());

                }
                else
                {
                    Prefences.IsVideoOn = false;
                    StartCoroutine(loadMyScene());
                }
                    
            }
            else
            {
                Prefences.IsVideoOn = false;
                StartCoroutine(loadMyScene());
            }
                      
        }
    }

    IEnumerator loadMyScene()
    {
        // Waits 2 seconds before loading GamePlay.
        yield return new WaitForSeconds(2);
        SceneManager.LoadScene("GamePlay");
    }

    /// <summary>
    /// Fallback: after about 3 seconds of frames, load without the video.
    /// </summary>
    IEnumerator LoadScene()
    {
        float time = 0;
        while (time < 3f)
        {
            time += Time.deltaTime;
            yield return null;
        }

        Prefences.IsVideoOn = false;
        StopSceneLoad = StartCoroutine(loadMyScene());

    }


    class MyVideo
    {
        public bool status;
        public string video_url;
        public string package_name;
        public string title;
    }


}
