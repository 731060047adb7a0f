// The engine's part for the "GamePlay" scene: builds and wires its objects as the scene file
// would, and hands the ball the physics' collisions. Art and effects are blank placeholders.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Program registers Build as the GamePlay scene in Engine.Scenes and turns each "hit" input line
/// into a call of Hit.
/// </summary>
public static class GamePlayScene
{
    public static void Build()
    {
        // Wired while inactive, then woken together, as a scene loads.
        GameObject scene = Make("GamePlay", null);
        // AddComponent wakes a script only when its object is active in the hierarchy, so with the
        // root off no Awake or OnEnable runs before every field below is set.
        scene.SetActive(false);
        Transform root = scene.transform;
        Material blank = new Material { name = "Blank" };

        // Prefabs are kept under an inactive holder; their copies are active.
        Transform prefabs = Make("Prefabs", root, false).transform;
        GameObject piece = Make("Piece", prefabs);
        // A flat quad in the y = 0 plane, 0.8 wide at z = 0.5 and 1.2 wide at z = 1.5;
        // LevelManager turns copies of it about the up axis to lay them around a ring.
        piece.AddComponent<MeshFilter>().mesh = new Mesh
        {
            vertices = new[] { new Vector3(-0.4f, 0f, 0.5f), new Vector3(0.4f, 0f, 0.5f), new Vector3(0.6f, 0f, 1.5f), new Vector3(-0.6f, 0f, 1.5f) },
            triangles = new[] { 0, 2, 1, 0, 3, 2 }
        };
        piece.AddComponent<MeshRenderer>().material = blank;
        piece.AddComponent<MeshCollider>();
        GameObject ballPieces = Make("BallPieces", prefabs);
        for (int i = 0; i < 4; i++)
        {
            GameObject bit = Make("BallPiece", ballPieces.transform);
            bit.AddComponent<Rigidbody>();
            bit.AddComponent<MeshRenderer>();
        }

        GameObject ball = Make("Ball", root);
        ball.tag = "Player";
        // LevelManager places the top ring one unit below this y and each lower ring further down.
        ball.transform.position = Prefences.PlayerSecondPosition;
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>();
        ball.AddComponent<BoxCollider>();
        ball.AddComponent<MeshRenderer>().material = blank;
        PlayerController player = ball.AddComponent<PlayerController>();
        player.Strip = Make("Strip", root, false);
        player.Particles = Make("Particles", root, false);
        player.followpoint = Make("FollowPoint", root).transform;
        player.WinParticle = Make("WinParticle", root, false);
        player.Splat = Make("Splat", prefabs);
        player.PaintParticle = Make("PaintParticle", prefabs);
        player.BallPieces = ballPieces;
        player.SmokeEffect = Make("SmokeEffect", prefabs);
        player.FlameEffect = Make("FlameEffect", root, false);

        GameObject canvas = Make("Canvas", root);
        Transform ui = canvas.transform;
        player.LevelCompleteDialog = Make("LevelCompleteDialog", ui, false);
        Label("LevelComplete", player.LevelCompleteDialog.transform, "Level complete!");
        // The bar sits inside an inactive frame, so it is not active in the hierarchy and Screen
        // leaves it out until the frame is shown.
        player.PerfactBar = Make("PerfectBar", Make("PerfectBarFrame", ui, false).transform).AddComponent<Image>();
        player.PerfactBar.fillAmount = 0f;
        player.PointsCount = Label("Points", ui, "");
        player.ExtraPoints = Make("ExtraPoints", ui, false);
        Label("Extra", player.ExtraPoints.transform, "+50");

        UIController controller = canvas.AddComponent<UIController>();
        controller.MainDialog = Make("MainDialog", ui);
        Label("Menu", controller.MainDialog.transform, "Tap to play");
        controller.HoldImage = Make("HoldImage", ui);
        Label("Hint", controller.HoldImage.transform, "Hold to smash");
        controller.GameOverDialog = Make("GameOverDialog", ui, false);
        Label("GameOver", controller.GameOverDialog.transform, "Game over");
        controller.currentLevel = Label("CurrentLevel", ui, "");
        controller.nextLevel = Label("NextLevel", ui, "");
        controller.fillImage = Make("LevelBar", ui).AddComponent<Image>();
        controller.fillImage.fillAmount = 0f;
        controller.MyVideoObject = Make("PromoVideo", ui);
        controller.image = Make("VideoImage", controller.MyVideoObject.transform).AddComponent<RawImage>();
        controller.GameName = Label("VideoTitle", controller.MyVideoObject.transform, "");

        SoundManager sound = Make("SoundManager", root).AddComponent<SoundManager>();
        sound.BallSound = Make("BallTapSound", sound.transform).AddComponent<AudioSource>();
        sound.GameOver = Make("GameOverSound", sound.transform).AddComponent<AudioSource>();
        sound.LevelComplete = Make("LevelCompleteSound", sound.transform).AddComponent<AudioSource>();

        // LevelManager.Start runs on the first frame after activation and builds the level from
        // Piece and the three materials, so they must be set here first.
        LevelManager levels = Make("LevelManager", root).AddComponent<LevelManager>();
        levels.Piece = piece;
        levels.PassMaterial = new Material { name = "Pass" };
        levels.BlockMaterial = new Material { name = "Block" };
        levels.BaseMaterial = new Material { name = "Base" };

        GameObject store = Make("Store", root);
        store.AddComponent<Purchaser>().RestoreDialog = Make("RestoreDialog", ui, false);
        store.AddComponent<UnityAdsExample>();
        store.AddComponent<PointsController>().PointsText = player.PointsCount;
        Make("Rotator", root).AddComponent<SimpleRotate>();

        // Activation walks down in the order built here and skips children whose own flag is off,
        // so scripts wake as PlayerController, UIController, SoundManager, LevelManager,
        // Purchaser, UnityAdsExample, PointsController, SimpleRotate, each Awake then OnEnable;
        // Start follows on the next Engine.Frame.
        scene.SetActive(true);
    }

    /// <summary>
    /// The physics' part: the ball touches a piece with that tag on the top ring still standing
    /// (for Base, the base). Returns false when there is no such piece.
    /// </summary>
    public static bool Hit(string tag)
    {
        // The level exists only after LevelManager.Start, so a hit before the scene's first frame
        // finds nothing.
        if (LevelManager.currentLevel == null || PlayerController.Instance == null)
            return false;
        // Children come in creation order, Ring 1 first and Base last; a destroyed ring is taken
        // off its parent, so the first child is the top ring still standing.
        foreach (Transform child in LevelManager.currentLevel.transform)
        {
            if (tag == "Base")
            {
                if (child.CompareTag(tag))
                    return Touch(child);
                continue;
            }
            // Only that first ring is searched, and a tag it lacks ends the search with false;
            // from level 1 up each ring has both Block and Pass pieces, so once only Base is left,
            // Pass or Block finds nothing.
            foreach (Transform target in child)
                if (target.CompareTag(tag))
                    return Touch(target);
            return false;
        }
        return false;
    }

    static bool Touch(Transform piece)
    {
        // Hands the piece's MeshCollider, wrapped in a Collision, to OnCollisionEnter of each
        // script on the ball that has one, as a physics contact would.
        PlayerController.Instance.gameObject.SendMessage("OnCollisionEnter", new Collision(piece.GetComponent<MeshCollider>()));
        return true;
    }

    static GameObject Make(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        // New objects start active, so only false changes anything; with no scripts attached yet,
        // no message is sent.
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }
}
