/*
 * Holds constants and static values shared across scripts: PlayerPrefs key names such as
 * TOTAL_POINTS and ADS_FREE, the LOSE and WON round results, and the ball's positions.
 */
using UnityEngine;

public class Prefences : MonoBehaviour
{
    public const string CURRENT_LEVEL = "CURRENT_LEVEL";
    public const string TOTAL_POINTS = "TOTAL_POINTS";
    public static Vector3 PlayerFirstPosition = new Vector3(0f, 27f, -1.54f);
    /// <summary>
    /// PlayerController copies this at Start and moves the ball and follow point here after each
    /// round.
    /// </summary>
    public static Vector3 PlayerSecondPosition = new Vector3(0f, 1.36f, -1.54f);
    public const string LOSE = "LOSE";
    public const string WON = "WON";


    public class MyVideoInfo
    {
        public static string package_name;
        public static string title;
    }

    public static bool IsVideoOn = false;

    public const string ADS_FREE = "ADS_FREE";
    public const string PLAY_BALL = "PLAY_BALL";
    public const string B_1 = "B_1";
    public const string B_2 = "B_2";
    public const string B_3 = "B_3";
    public const string B_4 = "B_4";
    public const string B_5 = "B_5";
    public const string B_6 = "B_6";
    public const string B_7 = "B_7";
    public const string B_8 = "B_8";
    public const string Frequency = "FREQ";
    public const string FILE_NAME = "/videoFile.mp4";
}
