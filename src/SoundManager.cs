/*
 * Plays one of three assigned audio sources on request; Awake stores the most recently woken
 * instance in a static field so other scripts can call it without a reference.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;
    public AudioSource BallSound;
    public AudioSource GameOver;
    public AudioSource LevelComplete;

    void Awake()
    {
        Instance = this;
    }


    public void BallTapSound()
    {
        BallSound.Play();
    }

    public void LevelCompleteSound()
    {
        LevelComplete.Play();
    }

    public void GameOverSound()
    {
        GameOver.Play();
    }

}
