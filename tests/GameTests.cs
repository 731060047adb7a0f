/*
 * Drives the game through xUnit scenarios: each one builds a scene or component, steps
 * Engine.Frame with fixed time steps and checks component state, PlayerPrefs and the captured
 * console. The constructor gives each test a fresh persistent-data folder, resets the static game,
 * input and promo state, and redirects Console.Out into a StringWriter, which Dispose undoes.
 * Helpers step frames, find the first component of a type, start a game and press or release
 * Space. Splash tests answer the game's requests from a local HttpListener on a background thread,
 * which can hold each answer until the test releases a semaphore. Test parallelization is off for
 * the assembly because Console.Out, the environment variable and the engine state are shared by
 * the whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Video;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public GameTests()
    {
        // Application.persistentDataPath reads this variable on each access, so every test starts
        // with an empty PlayerPrefs file and no saved video.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
        Engine.Reset();
        Input.heldKeys.Clear();
        PlayerController.startGame = PlayerController.hold = false;
        // The events outlive the scene's objects; a new scene subscribes afresh.
        foreach (string name in new[] { "UpdateLevelInfo", "UpdateLevelBar" })
            typeof(PlayerController).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Prefences.IsVideoOn = false;
        Prefences.MyVideoInfo.title = Prefences.MyVideoInfo.package_name = null;
        // Everything the platform classes print, such as sounds, URLs, intents and vibration,
        // lands in output for the asserts.
        Console.SetOut(output);
    }

    public void Dispose() => Console.SetOut(console);

    /// <summary>
    /// Steps round(seconds × 10) frames of 0.1 s each, so Frames(3.5f) runs 35 frames; rounding
    /// makes a product just off a whole number, such as 2.1f × 10, count as exactly 21.
    /// </summary>
    static void Frames(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 10); i++)
            Engine.Frame(0.1f);
    }

    /// <summary>
    /// Returns the first component of type T in Engine.Objects order; First throws when there is
    /// none, which fails the test.
    /// </summary>
    static T Find<T>() where T : class => Engine.Objects.Select(o => o.GetComponent<T>()).First(c => c != null);

    static UIController Play()
    {
        GamePlayScene.Build();
        Engine.Frame(0.1f);
        UIController ui = Find<UIController>();
        ui.StartMyGame();
        return ui;
    }

    /// <summary>
    /// Input.GetKey answers from heldKeys, and the one frame stepped afterwards is where the game
    /// can see the change.
    /// </summary>
    static void Hold(bool held)
    {
        if (held)
            Input.heldKeys.Add(KeyCode.Space);
        else
            Input.heldKeys.Remove(KeyCode.Space);
        Engine.Frame(0.1f);
    }

    /// <summary>
    /// Gives the level's first child; the layout test shows that the rings come first and the base
    /// last, so this is a ring.
    /// </summary>
    static Transform TopRing() => LevelManager.currentLevel.transform.Cast<Transform>().First();

    /// <summary>
    /// Before sending this, Serve swaps the text VIDEO_URL for the address of its own promo.mp4.
    /// </summary>
    const string Promo = "{\"status\":true,\"video_url\":\"VIDEO_URL\",\"package_name\":\"com.example.promo\",\"title\":\"Promo\"}";

    // With answers, each request waits for one release of it.
    static HttpListener Serve(out string url, string json, int status = 200, SemaphoreSlim answers = null)
    {
        // Binding to port 0 lets the system pick a free port, which is read back and released for
        // HttpListener.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        HttpListener server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        string video = url + "promo.mp4";
        // Requests are served one at a time, so a held answer also delays every later request; the
        // background flag keeps the thread from holding the process open.
        new Thread(() =>
        {
            for (HttpListenerContext context; (context = Next(server)) != null;)
            {
                answers?.Wait();
                bool isVideo = context.Request.Url.AbsolutePath.EndsWith(".mp4");
                // A path ending in .mp4 always gets VIDEO with status 200, so a chosen error
                // status reaches only the JSON requests.
                byte[] body = Encoding.UTF8.GetBytes(isVideo ? "VIDEO" : json.Replace("VIDEO_URL", video));
                context.Response.StatusCode = isVideo ? 200 : status;
                context.Response.OutputStream.Write(body);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        url += "video_ads.php";
        return server;
    }

    /// <summary>
    /// GetContext blocks until a request comes in; an HttpListenerException, raised once the
    /// listener stops, becomes null and ends the serving loop.
    /// </summary>
    static HttpListenerContext Next(HttpListener server)
    {
        try
        {
            return server.GetContext();
        }
        catch (HttpListenerException)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the game seconds from the end of first until GamePlay is requested.
    /// </summary>
    static float Splash(string url, Action first = null)
    {
        bool loaded = false;
        // With this entry, LoadScene("GamePlay") only sets loaded, so the level is never built
        // here.
        Engine.Scenes["GamePlay"] = () => loaded = true;
        new GameObject("Splash").AddComponent<ServerController>().VideoAdsUrl = url;
        first?.Invoke();
        float start = Time.time;
        // Each pass sleeps 50 ms of real time so the HTTP work on other threads can go on, then
        // steps 0.05 game seconds; it gives up after 10 game seconds, which is 200 passes.
        while (!loaded && Time.time - start < 10f)
        {
            Thread.Sleep(50);
            Engine.Frame(0.05f);
        }
        Assert.True(loaded);
        return Time.time - start;
    }

    [Fact]
    public void SplashDownloadsThePromotedVideoAndLoadsGamePlay()
    {
        using HttpListener server = Serve(out string url, Promo);
        // 4.5 game seconds is 90 passes of the wait loop.
        Assert.True(Splash(url) < 4.5f);
        Assert.Equal("VIDEO", File.ReadAllText(Application.persistentDataPath + Prefences.FILE_NAME));
        Assert.Equal("Promo", Prefences.MyVideoInfo.title);
        Assert.Equal("com.example.promo", Prefences.MyVideoInfo.package_name);
        Assert.True(Prefences.IsVideoOn);
    }

    [Fact]
    public void VideoInfoAfterTheFallbackTimerStillWaitsForTheVideo()
    {
        // A starting count of zero holds both the info answer and the video answer until the test
        // releases them.
        SemaphoreSlim answers = new SemaphoreSlim(0);
        using HttpListener server = Serve(out string url, Promo, answers: answers);
        Splash(url, () =>
        {
            Frames(3.5f);
            answers.Release();
            // Frames of 0.001 s barely move game time, while up to 200 sleeps of 10 ms give the
            // released info answer about 2 real seconds to set IsVideoOn.
            for (int i = 0; i < 200 && !Prefences.IsVideoOn; i++)
            {
                Thread.Sleep(10);
                Engine.Frame(0.001f);
            }
            // With the info in and the video answer still held, the Splash object must outlast 20
            // more frames.
            Frames(2f);
            Assert.Contains(Engine.Objects, o => o.name == "Splash");
            answers.Release();
        });
        Assert.Equal("VIDEO", File.ReadAllText(Application.persistentDataPath + Prefences.FILE_NAME));
        Assert.Equal("Promo", Prefences.MyVideoInfo.title);
    }

    [Theory]
    [InlineData(500, "{}")]
    [InlineData(200, "{\"status\":false}")]
    public void SplashWithoutAVideoStillLoadsGamePlay(int status, string json)
    {
        using HttpListener server = Serve(out string url, json, status);
        Splash(url);
        Assert.False(Prefences.IsVideoOn);
        Assert.False(File.Exists(Application.persistentDataPath + Prefences.FILE_NAME));
    }

    [Fact]
    public void MainMenuShowsTheSavedLevelAndPlaysThePromoUntilThePlayerHolds()
    {
        PlayerPrefs.SetInt(Prefences.CURRENT_LEVEL, 4);
        File.WriteAllText(Application.persistentDataPath + Prefences.FILE_NAME, "VIDEO");
        Prefences.IsVideoOn = true;
        Prefences.MyVideoInfo.title = "Promo";
        Prefences.MyVideoInfo.package_name = "com.example.promo";
        GamePlayScene.Build();
        Engine.Frame(0.1f);
        UIController ui = Find<UIController>();
        Assert.Equal(("4", "5"), (ui.currentLevel.text, ui.nextLevel.text));
        Assert.Equal("Promo", ui.GameName.text);
        Assert.NotNull(ui.image.texture);
        ui.VideoLink();
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=com.example.promo", output.ToString());
        // VideoPlayer.length defaults to 5 s, and only one 0.1 s frame has run, so the promo still
        // counts as playing.
        Assert.True(Find<VideoPlayer>().isPlaying);

        ui.StartMyGame();
        Assert.False(ui.MainDialog.activeSelf || ui.HoldImage.activeSelf || ui.MyVideoObject.activeSelf);
        Assert.True(PlayerController.startGame);
        Hold(true);
        // Within the single frame that Hold steps, the ball must already fall at 7 units per
        // second or faster.
        Assert.True(PlayerController.Instance.GetComponent<Rigidbody>().velocity.y <= -7f);
        Assert.False(Find<VideoPlayer>().isPlaying);
    }

    [Fact]
    public void NothingSavedStartsAtLevelOne()
    {
        // No frame is stepped, so Build alone has to set the level texts; with no saved level they
        // read 1 and 2.
        GamePlayScene.Build();
        UIController ui = Find<UIController>();
        Assert.Equal(("1", "2"), (ui.currentLevel.text, ui.nextLevel.text));
        Assert.False(ui.MyVideoObject.activeSelf);
    }

    [Fact]
    public void APassPieceHitWhileHoldingBreaksItsRingAndCountsItOnce()
    {
        UIController ui = Play();
        Hold(true);
        Transform ring = TopRing();
        Assert.True(GamePlayScene.Hit("Pass"));
        Assert.Null(ring.parent);
        Assert.Equal(1, ring.GetComponent<CountMytube>().Counted);
        Assert.Equal(9, ring.Cast<Transform>().Count());
        // A second collision with a Pass piece of the same detached ring follows; the points
        // checked below stay at 1, so the ring is counted only once.
        PlayerController.Instance.gameObject.SendMessage("OnCollisionEnter", new Collision(ring.Cast<Transform>().First(p => p.CompareTag("Pass")).GetComponent<MeshCollider>()));
        Frames(0.5f);
        Assert.Equal(1, PlayerPrefs.GetInt(Prefences.TOTAL_POINTS));
        Assert.Equal("1", PlayerController.Instance.PointsCount.text);
        // One ring out of totalAmount is broken, so the fill must lie between 1/totalAmount and
        // 2/totalAmount.
        Assert.InRange(ui.fillImage.fillAmount, 1f / LevelManager.totalAmount, 2f / LevelManager.totalAmount);
        Assert.Contains("Sound: BallTapSound", output.ToString());
        Frames(4f);
        Assert.True(ring == null);
    }

    [Fact]
    public void APassPieceHitWithoutHoldingOnlyLeavesASplat()
    {
        Play();
        Engine.Frame(0.1f);
        Transform ring = TopRing();
        Assert.True(GamePlayScene.Hit("Pass"));
        Assert.Equal(LevelManager.currentLevel.transform, ring.parent);
        Assert.Equal(0, PlayerPrefs.GetInt(Prefences.TOTAL_POINTS));
        Assert.Contains(Engine.Objects, o => o.name == "PaintParticle(Clone)");
    }

    [Fact]
    public void HoldingFillsThePerfectBarForFiftyPoints()
    {
        Play();
        Hold(true);
        // Counting the frame from Hold, 1.1 s of holding gives no points yet but shows the flame;
        // by 2.1 s the bar has paid 50 points.
        Frames(1f);
        Assert.Equal(0, PlayerPrefs.GetInt(Prefences.TOTAL_POINTS));
        Assert.True(PlayerController.Instance.FlameEffect.activeSelf);
        Frames(1f);
        Assert.Equal(50, PlayerPrefs.GetInt(Prefences.TOTAL_POINTS));
        Assert.True(PlayerController.Instance.ExtraPoints.activeSelf);
        Hold(false);
        Assert.False(PlayerController.Instance.ExtraPoints.activeSelf);
    }

    [Fact]
    public void ABlockHitWhileHoldingEndsTheGameAndRestartGameBuildsTheLevelAgain()
    {
        UIController ui = Play();
        Hold(true);
        GameObject level = LevelManager.currentLevel;
        Assert.True(GamePlayScene.Hit("Block"));
        Assert.False(PlayerController.startGame);
        Assert.Contains("Sound: GameOverSound", output.ToString());
        Assert.Contains("Vibrate", output.ToString());
        // The dialog is still hidden 1.2 s after the hit and shown by 1.7 s, when the old level
        // object is already gone.
        Frames(1.2f);
        Assert.False(ui.GameOverDialog.activeSelf);
        Frames(0.5f);
        Assert.True(ui.GameOverDialog.activeSelf);
        Assert.True(level == null);

        ui.RestartGame();
        Assert.False(ui.GameOverDialog.activeSelf);
        Assert.True(PlayerController.startGame);
        Assert.True(LevelManager.currentLevel != null);

        Hold(true);
        GamePlayScene.Hit("Block");
        Frames(2f);
        ui.Home();
        Assert.True(ui.MainDialog.activeSelf);
        Assert.True(LevelManager.currentLevel != null);
    }

    [Fact]
    public void TheBaseCompletesTheLevelAndBuildsTheNextOne()
    {
        UIController ui = Play();
        // Turning the UI object off and on before the level ends checks that its level texts still
        // update afterwards.
        ui.gameObject.SetActive(false);
        ui.gameObject.SetActive(true);
        int rings = LevelManager.totalAmount;
        Assert.True(GamePlayScene.Hit("Base"));
        Assert.True(PlayerController.Instance.LevelCompleteDialog.activeSelf);
        Frames(2.1f);
        Assert.False(PlayerController.Instance.LevelCompleteDialog.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt(Prefences.CURRENT_LEVEL));
        Assert.Equal(("2", "3"), (ui.currentLevel.text, ui.nextLevel.text));
        Assert.True(LevelManager.totalAmount > rings);
        Assert.Equal("Level 2", LevelManager.currentLevel.name);
        Assert.True(PlayerController.startGame);
    }

    [Fact]
    public void LevelsStackRingsOfPassAndBlockPiecesOverABase()
    {
        GamePlayScene.Build();
        Engine.Frame(0.1f);
        Transform[] level1 = LevelManager.currentLevel.transform.Cast<Transform>().ToArray();
        int blocks1 = level1[0].Cast<Transform>().Count(p => p.CompareTag("Block"));
        Assert.Equal(LevelManager.totalAmount + 1, level1.Length);
        Assert.True(level1[^1].CompareTag("Base"));
        Assert.True(level1[^1].position.y < level1[^2].position.y);
        Assert.All(level1[..^1], ring =>
        {
            Assert.NotNull(ring.GetComponent<CountMytube>());
            Assert.True(ring.position.y < Prefences.PlayerSecondPosition.y);
            Assert.Contains(ring.Cast<Transform>(), p => p.CompareTag("Pass"));
            Assert.Equal(blocks1, ring.Cast<Transform>().Count(p => p.CompareTag("Block")));
        });
        Assert.True(blocks1 >= 1);

        int rings1 = LevelManager.totalAmount;
        // Saving level 30 and calling InstantiateLevel directly rebuilds the level with no scene
        // change, giving more rings and more Blocks in the first ring.
        PlayerPrefs.SetInt(Prefences.CURRENT_LEVEL, 30);
        LevelManager.Instance.InstantiateLevel();
        Transform ring30 = LevelManager.currentLevel.transform.Cast<Transform>().First();
        Assert.True(LevelManager.totalAmount > rings1);
        Assert.True(ring30.Cast<Transform>().Count(p => p.CompareTag("Block")) > blocks1);
        Assert.Contains(ring30.Cast<Transform>(), p => p.CompareTag("Pass"));
    }

    [Fact]
    public void PurchasesAreAskedOfTheStoreAndCompletedPacksAddCoins()
    {
        GamePlayScene.Build();
        Engine.Frame(0.1f);
        Purchaser purchaser = Find<Purchaser>();
        purchaser.Buy10000Coins();
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'pack_1_stackfall'", output.ToString());
        Assert.Equal(0, PlayerPrefs.GetInt(Prefences.TOTAL_POINTS));

        // Calls ProcessPurchase directly, as a store does on success, so the coins go into
        // TOTAL_POINTS.
        purchaser.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition(Purchaser.PRODUCT_25000_COINS, ProductType.Consumable))));
        Assert.Equal(25000, PlayerPrefs.GetInt(Prefences.TOTAL_POINTS));
        Assert.Equal("25000", Find<PointsController>().PointsText.text);
        purchaser.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition(Purchaser.PRODUCT_ADS_FREE, ProductType.NonConsumable))));
        Assert.Equal("1", PlayerPrefs.GetString(Prefences.ADS_FREE));
        purchaser.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition("unknown", ProductType.Consumable))));
        Assert.Contains("Unrecognized product: 'unknown'", output.ToString());
        purchaser.RestorePurchases();
        Assert.Contains("Not supported on this platform", output.ToString());
    }

    [Fact]
    public void ARewardedAdIsShownOncePerReadyAd()
    {
        UnityAdsExample ads = new GameObject("Ads").AddComponent<UnityAdsExample>();
        // Before ReadyAd a show does nothing; after it, two calls must show the ad only once.
        ads.ShowRewardedAd();
        Assert.False(ads.AddFinished);
        ads.ReadyAd();
        ads.ShowRewardedAd();
        ads.ShowRewardedAd();
        Assert.True(ads.AddFinished);
        Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("Ad shown: rewardedVideo"));
    }

    [Fact]
    public void SimpleRotateTurnsByItsAngleEachFrame()
    {
        SimpleRotate rotate = new GameObject("Rotator").AddComponent<SimpleRotate>();
        rotate.angle = 45f;
        // Two frames of 45° make 90°: transform.right goes from (1, 0, 0) to (0, 0, -1), as a 90°
        // turn about the vertical axis does in Unity's left-handed axes.
        Engine.Frame(0.1f);
        Engine.Frame(0.1f);
        Vector3 right = rotate.transform.right;
        Assert.Equal(0f, right.x, 3);
        Assert.Equal(-1f, right.z, 3);
    }

    [Fact]
    public void QuitRateAndShareReachTheDevice()
    {
        GameObject canvas = new GameObject("UI");
        // The object is switched off before UIController is added, so these calls reach a
        // component that has never been activated.
        canvas.SetActive(false);
        UIController ui = canvas.AddComponent<UIController>();
        bool quit = false;
        Action onQuit = () => quit = true;
        // quitting is a static event, so the handler is removed right after GameOver to keep it
        // from firing in later tests.
        Application.quitting += onQuit;
        ui.GameOver();
        Application.quitting -= onQuit;
        Assert.True(quit);
        ui.Rate();
        ui.Share();
        string log = output.ToString();
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=com.renlero.stackballfall", log);
        // Share hands an intent to startActivity, and AndroidJavaObject prints each call recorded
        // on that intent as these lines.
        Assert.Contains("Intent setAction: ACTION_SEND", log);
        Assert.Contains("Intent putExtra: EXTRA_SUBJECT Stack Ball Fall", log);
        Assert.Contains("Intent putExtra: EXTRA_TEXT https://play.google.com/store/apps/details?id=com.renlero.stackballfall", log);
    }
}
