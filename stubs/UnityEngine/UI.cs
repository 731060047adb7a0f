// Stand-in for the Unity engine's UI, video and scene modules (UnityEngine.UI, UnityEngine.Video,
// UnityEngine.SceneManagement). Nothing is drawn: the host reads the values.
using System;
using System.IO;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public enum VideoAudioOutputMode { None, AudioSource }

    // Prepares when the file at url exists and plays it without decoding, for length seconds.
    public class VideoPlayer : Behaviour
    {
        float startedAt = float.NegativeInfinity;
        public bool playOnAwake = true;
        public VideoSource source;
        public VideoAudioOutputMode audioOutputMode;
        public string url;
        public double length = 5;
        public bool isPrepared { get; private set; }
        public Texture texture { get; private set; }
        public bool isPlaying => Time.time - startedAt < length;

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

        public void Prepare()
        {
            isPrepared = File.Exists(url);
            texture = isPrepared ? new Texture { name = url } : null;
        }

        public void Play()
        {
            if (!isPrepared)
                return;
            startedAt = Time.time;
            Console.WriteLine("Video playing: " + url);
        }

        public void Stop()
        {
            if (isPlaying)
                Console.WriteLine("Video stopped: " + url);
            startedAt = float.NegativeInfinity;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene changes at the end of the frame, built by the host's Engine.Scenes entry.
        public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
    }
}
