/*
 * Builds the current level's rings from copies of the Piece prefab and keeps the level root and
 * ring count in statics for other scripts; Awake publishes the instance and Start builds the
 * level.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public static LevelManager Instance;
    public static GameObject currentLevel;
    public static int totalAmount;
    public GameObject Piece;
    public Material PassMaterial;
    public Material BlockMaterial;
    public Material BaseMaterial;
    public int PiecesPerRing = 8;
    public float RingSpace = 0.3f;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        InstantiateLevel();
    }

    /// <summary>
    /// Builds the saved level under the ball: ten rings and two more each level, each ring with a
    /// run of Block pieces that grows every third level but never fills it, and the Base below.
    /// </summary>
    public void InstantiateLevel()
    {
        int level = PlayerPrefs.GetInt(Prefences.CURRENT_LEVEL, 1);
        // Level 1 gives 1 Block piece per ring, level 6 gives 3, and from level 18 on the cap of 7
        // leaves a single Pass piece.
        int blocks = Mathf.Min(1 + level / 3, PiecesPerRing - 1);
        totalAmount = 10 + level * 2;
        currentLevel = new GameObject("Level " + level);
        float y = Prefences.PlayerSecondPosition.y - 1f;
        for (int i = 0; i < totalAmount; i++, y -= RingSpace)
        {
            GameObject ring = new GameObject("Ring " + (i + 1));
            ring.AddComponent<CountMytube>();
            ring.transform.parent = currentLevel.transform;
            ring.transform.position = new Vector3(0f, y, 0f);
            int firstBlock = Random.Range(0, PiecesPerRing);
            for (int j = 0; j < PiecesPerRing; j++)
            {
                // The run starts at a random index and wraps: with firstBlock 6 and 3 blocks,
                // pieces 6, 7 and 0 are Block.
                bool block = (j - firstBlock + PiecesPerRing) % PiecesPerRing < blocks;
                AddPiece(ring.transform, j * 360f / PiecesPerRing, block ? "Block" : "Pass", block ? BlockMaterial : PassMaterial);
            }
        }
        // y is one RingSpace below the last ring here: with 12 rings the Base sits 1 + 12 * 0.3 =
        // 4.6 below the ball's start height.
        AddPiece(currentLevel.transform, 0f, "Base", BaseMaterial).transform.position = new Vector3(0f, y, 0f);
    }

    GameObject AddPiece(Transform parent, float angle, string tag, Material material)
    {
        GameObject piece = Instantiate(Piece, parent);
        piece.tag = tag;
        piece.transform.position = parent.position;
        piece.transform.RotateAround(parent.position, Vector3.up, angle);
        piece.GetComponent<MeshRenderer>().material = material;
        return piece;
    }
}
