/*
 * Copies the saved point total into a label when UpdatePoints is called; Awake publishes the
 * instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointsController : MonoBehaviour
{
    public static PointsController Instance;
    public Text PointsText;

    void Awake()
    {
        Instance = this;
    }

    public void UpdatePoints()
    {
        PointsText.text = PlayerPrefs.GetInt(Prefences.TOTAL_POINTS, 0).ToString();
    }
}
