/*
 * Drives a falling ball that breaks stacked tubes while the player holds a touch or Space, and
 * bounces on them when released. Update reads input, swaps colliders, and starts MoveFast to push
 * the ball down and IncreasePerfactBar to time the hold. IncreasePerfactBar awards 50 bonus points
 * after 1.5 seconds, or hands off to DecreasePerfactBar on release. OnCollisionEnter branches on
 * tag: Pass slices, scatters and scores a tube; Block ends the round if held; Base completes the
 * level. The static hold and startGame flags and the shared time field link these steps, and both
 * end-of-round coroutines raise UpdateLevelInfo and reset the ball.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened controller.
    /// </summary>
    public static PlayerController Instance = null;
    public static bool startGame;
    /// <summary>
    /// True while a touch or Space is held; the coroutines loop on it and OnCollisionEnter uses it
    /// to choose between breaking and bouncing.
    /// </summary>
    public static bool hold;
    Rigidbody rb;
    public GameObject Strip;
    public GameObject Particles;
    public Transform followpoint;
    public GameObject LevelCompleteDialog;
    public GameObject WinParticle;
    public GameObject Splat;
    public GameObject PaintParticle;
    public GameObject BallPieces;
    public GameObject SmokeEffect;
    public GameObject FlameEffect;
    public Image PerfactBar;
    public Text PointsCount;
    public GameObject ExtraPoints;
    private Material capMaterial;
    RaycastHit hit;
    Vector3 PlayerInitialPosition;
    bool isGround;
    Coroutine StopMoveFast;
    /// <summary>
    /// Stops Update from restarting MoveFast on every frame of one hold; it is cleared on release.
    /// </summary>
    bool MoveFastStart;
    /// <summary>
    /// Count of tubes scored this round, sent with LevelManager.totalAmount through UpdateLevelBar
    /// and reset to 0 when a round ends.
    /// </summary>
    float fillAmount = 0;
    /// <summary>
    /// Last tube hit, compared against each new contact to tell a fresh tube from a repeat bounce.
    /// </summary>
    GameObject NewLayer;
    bool BreakMycorutine = false;
    SphereCollider SC;
    BoxCollider BC;
    float totaltime;
    Coroutine StopPerfactIncreaseBar;
    Coroutine StopPerfactDecreaseBar;
    /// <summary>
    /// Seconds held, shared by the increase and decrease coroutines; the bar shows time / 1.5.
    /// </summary>
    float time;
    /// <summary>
    /// Reset to 20 on the first hit of a new tube and reduced by one on each further hit of the
    /// same tube.
    /// </summary>
    int paintCount = 8;

    public delegate void UpdateLevel(string status);
    /// <summary>
    /// Raised with Prefences.LOSE or Prefences.WON after a round's closing delay.
    /// </summary>
    public static event UpdateLevel UpdateLevelInfo;
    public delegate void UpdateBar(float fillAmount, float totalAmount);
    /// <summary>
    /// Raised each time a tube is scored for the first time.
    /// </summary>
    public static event UpdateBar UpdateLevelBar;
    private void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        PlayerInitialPosition = Prefences.PlayerSecondPosition;
        PointsCount.text = PlayerPrefs.GetInt(Prefences.TOTAL_POINTS, 0).ToString();
        rb = GetComponent<Rigidbody>();
        // The sphere collider is enabled while bouncing and the box collider while holding; Update
        // switches between them.
        SC = GetComponent<SphereCollider>();
        BC = GetComponent<BoxCollider>();
    }

    /// <summary>
    /// Each frame of a hold adds a 5-unit downward velocity change, so speed keeps growing. After
    /// release it freezes rotation and X/Z movement and gives one final 7-unit downward push.
    /// </summary>
    IEnumerator MoveFast()
    {
        MoveFastStart = true;
        while (hold)
        {
            rb.AddForce(new Vector3(0f, -5f, 0f), ForceMode.VelocityChange);
            yield return null;
        }
        rb.constraints = RigidbodyConstraints.FreezePositionY;
        rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        rb.AddForce(new Vector3(0f, -7f, 0f), ForceMode.VelocityChange);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.CompareTag("Pass"))
        {
            SoundManager.Instance.BallTapSound();
            followpoint.transform.position = transform.position;
            Transform tube = collision.transform.parent;
            // A different parent tube restarts paintCount at 20; hitting the same tube again
            // lowers it by one.
            if (NewLayer == null || NewLayer!=tube.gameObject)
            {
                NewLayer = tube.gameObject;
                paintCount = 20;
            }
            else
            {
                paintCount -= 1;
            }
            if (hold)
            {
                // Counted acts as a per-tube flag, so a tube scores only once even if the ball
                // touches several of its pieces.
                int counted = tube.GetComponent<CountMytube>().Counted;

                capMaterial = collision.gameObject.GetComponent<MeshRenderer>().material;
                // The cut plane passes through the ball's position along its right axis. If the
                // second returned piece lacks a Rigidbody, both pieces get one here.
                GameObject[] pieces = MeshCut.Cut(collision.collider.gameObject, transform.position, transform.right, capMaterial);
                if (pieces[1].GetComponent<Rigidbody>() == false)
                {
                    pieces[1].AddComponent<Rigidbody>();
                    pieces[1].AddComponent<MeshCollider>();
                    pieces[1].GetComponent<MeshCollider>().enabled = true;
                    pieces[0].AddComponent<Rigidbody>();
                }

                // Example: with fillAmount 3 and 120 stored points, the first hit raises them to 4
                // and 121, saves the points and shows them.
                if (counted == 0)
                {
                    tube.GetComponent<CountMytube>().Counted = 1;
                    fillAmount += 1;
                    UpdateLevelBar(fillAmount, LevelManager.totalAmount);
                    int points = PlayerPrefs.GetInt(Prefences.TOTAL_POINTS, 0);
                    PlayerPrefs.SetInt(Prefences.TOTAL_POINTS, ++points);
                    PointsCount.text = points.ToString();
                }
                // The tube becomes a root object, so its pieces scatter independently of its
                // former parent.
                tube.parent = null;
                Rigidbody rb;
                // The two cut halves fly left and right with impulses of (-3, 3) and (3, 3). Every
                // other child gets a new Rigidbody and a random integer X impulse from -3 to 2.
                // Colliders are disabled so the pieces fall through.
                foreach (Transform child in tube)
                {
                    if (child.gameObject == pieces[0])
                    {
                        rb = child.GetComponent<Rigidbody>();
                        child.GetComponent<MeshCollider>().enabled = false;
                        rb.AddForce(new Vector3(-3f, 3f, 0f), ForceMode.Impulse);
                    }
                    else if (child.gameObject == pieces[1])
                    {
                        rb = child.GetComponent<Rigidbody>();
                        child.GetComponent<MeshCollider>().enabled = false;
                        rb.AddForce(new Vector3(3f, 3f, 0f), ForceMode.Impulse);
                    }
                    else
                    {
                        child.gameObject.AddComponent<Rigidbody>();
                        child.GetComponent<MeshCollider>().enabled = false;
                        rb = child.GetComponent<Rigidbody>();
                        rb.AddForce(new Vector3(UnityEngine.Random.Range(-3, 3), 3f, 0f), ForceMode.Impulse);
                    }
                    rb.AddTorque(Vector3.forward, ForceMode.Impulse);
                    Destroy(tube.gameObject, 4);
                }
            }
            else
            {
                // Not holding: the ball bounces, with a paint splash 0.2 below it that lasts 0.3
                // seconds.
                var splat = Instantiate(PaintParticle);
                splat.transform.position = new Vector3(transform.position.x, transform.position.y- 0.2f, transform.position.z);
                Destroy(splat, 0.3f);
            }

            isGround = true;
        }
        else if (collision.collider.CompareTag("Block"))
        {
            SoundManager.Instance.BallTapSound();
            isGround = true;
            Transform tube = collision.transform.parent;
            // Holding into a block loses the round. The ball is hidden and replaced by BallPieces,
            // tinted with its material and flung up with random X impulses from -5 to 4.
            if (hold)
            {
                gameObject.GetComponent<MeshRenderer>().enabled = false;
                var pieces = Instantiate(BallPieces, transform);
                pieces.transform.position = this.transform.position;
                pieces.transform.parent = null;
                Material mat = GetComponent<MeshRenderer>().material;
                foreach (Transform child in pieces.transform)
                {
                    var _rb = child.GetComponent<Rigidbody>();
                    child.GetComponent<MeshRenderer>().material = mat;
                    _rb.AddForce(new Vector3(UnityEngine.Random.Range(-5, 5), 5f, 0f), ForceMode.Impulse);
                }
                Destroy(pieces, 1.5f);
                // Clearing startGame stops Update from reading input until a restart.
                startGame = false;
                SC.enabled = false;
                BC.enabled = false;

				// Pulses the tube wider by 5 on X and Z and taller by 0.1 over 0.1 seconds, then
				// tweens back by the same amounts.
				tube.DOScale(new Vector3(tube.localScale.x + 5f, tube.localScale.y + 0.1f, tube.localScale.z + 5f), 0.1f).OnComplete(delegate ()
                {
                    tube.DOScale(new Vector3(tube.localScale.x - 5f, tube.localScale.y - 0.1f, tube.localScale.z - 5f), 0.1f);
                });
                SoundManager.Instance.GameOverSound();
                // Halts MoveFast and the bar coroutines before ShowGameOver starts.
                StopAllCoroutines();
                rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezePositionZ;
                StopCoroutine(StopMoveFast);
                StartCoroutine(ShowGameOver());
                GetComponent<SphereCollider>().enabled = false;
                Handheld.Vibrate();
                isGround = false;
            }
            else
            {
                var splat = Instantiate(PaintParticle);
                splat.transform.position = new Vector3(transform.position.x, transform.position.y - 0.2f, transform.position.z);
                Destroy(splat, 0.3f);
            }
        }
        else if (collision.collider.CompareTag("Base"))
        {
            // Reaching the base ends the round as a win. Input is disabled and the ball's sphere
            // collider is turned off.
            SoundManager.Instance.LevelCompleteSound();
            StopCoroutine(StopMoveFast);
            StopAllCoroutines();
            GetComponent<SphereCollider>().enabled = false;
            startGame = false;
            StartCoroutine(ShowLevelComplete());
        }
    }

    /// <summary>
    /// Hides effects and the bar, then clears time and StopPerfactIncreaseBar so a later hold
    /// starts a fresh bar. After 1.5 seconds, matching the lifetime of the ball pieces, it removes
    /// the level, reports LOSE and resets the ball. startGame stays false until ReStartMyGame.
    /// </summary>
    IEnumerator ShowGameOver()
    {
        FlameEffect.SetActive(false);
        Particles.SetActive(false);
        PerfactBar.transform.parent.gameObject.SetActive(false);
        time = 0;
        StopPerfactIncreaseBar = null;
        yield return new WaitForSeconds(1.5f);
        Destroy(LevelManager.currentLevel);
        UpdateLevelInfo(Prefences.LOSE);
        fillAmount = 0;

        this.gameObject.GetComponent<MeshRenderer>().enabled = true;
        PlayerInitialPosition = Prefences.PlayerSecondPosition;
        transform.position = PlayerInitialPosition;
        followpoint.position = PlayerInitialPosition;
    }

    /// <summary>
    /// Locks Y movement while the win dialog shows for 2 seconds. It then restores the normal
    /// constraints and sets startGame itself before removing the level and reporting WON.
    /// </summary>
    IEnumerator ShowLevelComplete()
    {
        PerfactBar.transform.parent.gameObject.SetActive(false);
        time = 0;
        StopPerfactIncreaseBar = null;
        WinParticle.SetActive(true);
        rb.constraints = RigidbodyConstraints.FreezePositionY;
        LevelCompleteDialog.SetActive(true);
        yield return new WaitForSeconds(2);
        rb.constraints = RigidbodyConstraints.FreezeRotation |RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        LevelCompleteDialog.SetActive(false);
        startGame = true;
        WinParticle.SetActive(false);
        Destroy(LevelManager.currentLevel);
        UpdateLevelInfo(Prefences.WON);

        fillAmount = 0;
        PlayerInitialPosition = Prefences.PlayerSecondPosition;
        transform.position = PlayerInitialPosition;
        followpoint.position = PlayerInitialPosition;
    }

    // Update is called once per frame
    void Update()
    {
        if (startGame)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                // Began or Stationary counts as holding. A Moved or Canceled touch matches neither
                // branch, so the previous state carries over.
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Stationary)
                {
                    SC.enabled = false;
                    BC.enabled = true;
                    hold = true;
                    isGround = false;
                    if (MoveFastStart == false)
                    {
                        // Starting a hold stops any DecreasePerfactBar still draining. A new
                        // IncreasePerfactBar starts only if none is tracked.
                        StopAllCoroutines();
                        if (StopPerfactIncreaseBar == null)
                        {
                            StopPerfactIncreaseBar = StartCoroutine(IncreasePerfactBar());
                        }
                        StopMoveFast = StartCoroutine(MoveFast());

                    }
                    Strip.SetActive(true);
                    Particles.SetActive(true);
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    ExtraPoints.SetActive(false);
                    FlameEffect.SetActive(false);
                    SC.enabled = true;
                    BC.enabled = false;
                    MoveFastStart = false;
                    Strip.SetActive(false);
                    Particles.SetActive(false);
                    hold = false;
                }
            }
            else if (Input.GetKey(KeyCode.Space))
            {
                SC.enabled = false;
                BC.enabled = true;
                hold = true;
                isGround = false;
                if (MoveFastStart == false)
                {
                    StopAllCoroutines();
                    if (StopPerfactIncreaseBar == null)
                    {
                        StopPerfactIncreaseBar = StartCoroutine(IncreasePerfactBar());
                    }
                    StopMoveFast = StartCoroutine(MoveFast());

                }
                Strip.SetActive(true);
                Particles.SetActive(true);
            }
            else
            {
                ExtraPoints.SetActive(false);
                FlameEffect.SetActive(false);
                SC.enabled = true;
                BC.enabled = false;
                MoveFastStart = false;
                Strip.SetActive(false);
                Particles.SetActive(false);
                hold = false;
            }
        }
       
    }

    /// <summary>
    /// Puts startGame back on and the sphere collider in use, restores rotation and X/Z freezing,
    /// and enables gravity with a small downward nudge.
    /// </summary>
    public void ReStartMyGame()
    {
        startGame = true;
        SC.enabled = true;
        BC.enabled = false;
        rb.constraints = RigidbodyConstraints.FreezeRotation |RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        rb.AddForce(new Vector3(0, -2f, 0));
        rb.useGravity = true;
    }

    /// <summary>
    /// Between 0.5 and 1 second of holding, smoke spawns under the ball each frame; past 1 second
    /// the flame shows. At 1.5 seconds the bar is full: time resets, 50 points are added and saved,
    /// and ExtraPoints appears 1 unit below the ball.
    /// </summary>
    IEnumerator IncreasePerfactBar() {
        PerfactBar.transform.parent.gameObject.SetActive(true);
        while (hold)
        {
            time += Time.deltaTime;
            if (time < 1 && time > 0.5f)
            {
                var smoke = Instantiate(SmokeEffect);
                smoke.transform.position = transform.position + new Vector3(0f, -0.8f, 0f);
                Destroy(smoke, 0.2f);
                FlameEffect.SetActive(false);
            }
            else if(time > 1)
            {
                FlameEffect.SetActive(true);
            }
            PerfactBar.fillAmount = time / 1.5f;
            if (time >= 1.5f)
            {
                time = 0;
                StopPerfactIncreaseBar = null;
                PerfactBar.transform.parent.gameObject.SetActive(false);
                ExtraPoints.SetActive(true);
                ExtraPoints.transform.position = transform.position + new Vector3(0f, -1f, 0f);
                PlayerPrefs.SetInt(Prefences.TOTAL_POINTS, PlayerPrefs.GetInt(Prefences.TOTAL_POINTS, 0) + 50);
                PointsCount.text = PlayerPrefs.GetInt(Prefences.TOTAL_POINTS, 0).ToString();

                yield break;
            }
            yield return null;
        }
        // Released before 1.5 seconds: for example, after 0.9 seconds the bar sits at 0.6 and
        // DecreasePerfactBar drains it over about 0.9 seconds.
        StopPerfactIncreaseBar = null;
        StartCoroutine(DecreasePerfactBar());
    }
    /// <summary>
    /// Runs until time reaches 0 or a new hold begins, then hides the bar.
    /// </summary>
    IEnumerator DecreasePerfactBar()
    {
        while (!hold && time > 0)
        {
            time -= Time.deltaTime;
            Debug.Log("print in corountine");
            PerfactBar.fillAmount = time / 1.5f;
            yield return null;
        }
        PerfactBar.transform.parent.gameObject.SetActive(false);
    }
}
