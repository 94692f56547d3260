/*
 * Draws a red gizmo rectangle spanning width by height cells of sizeCell around centerPoints. It
 * also offers context-menu actions that clear every tilemap in the scene or reset saved prefs.
 * Outside debug builds the object destroys itself on Awake.
 */
using UnityEngine.Tilemaps;
using UnityEngine;

public class DesignTool : MonoBehaviour
{
    public Vector2 sizeCell;
    public int width = 22;
    public int height = 11;
    public Vector2 centerPoints = new Vector2(0, 1);

    private void Awake()
    {
        if (!Debug.isDebugBuild)
        {
            Destroy(gameObject);
        }
    }

    void OnDrawGizmos()
    {
        // These are integer divisions, so height 11 gives 11/2 = 5, and the box spans 5 cells
        // above and 5 below the center, 10 rows in total.
        Vector2 startPointA = new Vector2(-width / 2 * sizeCell.x + centerPoints.x, height / 2 * sizeCell.y + centerPoints.y);
        Vector2 startPointB = new Vector2(width / 2 * sizeCell.x + centerPoints.x, height / 2 * sizeCell.y + centerPoints.y);
        Vector2 startPointC = new Vector2(-width / 2 * sizeCell.x + centerPoints.x, -height / 2 * sizeCell.y + centerPoints.y);
        Vector2 startPointD = new Vector2(width / 2 * sizeCell.x + centerPoints.x, -height / 2 * sizeCell.y + centerPoints.y);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(startPointA, startPointB);
        Gizmos.DrawLine(startPointB, startPointD);
        Gizmos.DrawLine(startPointD, startPointC);
        Gizmos.DrawLine(startPointC, startPointA);
    }

    [ContextMenu("Clear all tile")]
    public void ClearAllTile()
    {
        Tilemap[] tilemaps = FindObjectsOfType<Tilemap>();
        foreach (Tilemap tilemap in tilemaps)
        {
            tilemap.ClearAllTiles();
        }
    }

    [ContextMenu("Unlock full map")]
    public void UnlockFullMap()
    {
        // Deletes every PlayerPrefs key first, so all other saved data is lost.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("UnlockLevel", 53);
    }
}
