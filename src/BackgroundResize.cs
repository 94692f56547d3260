/*
 * Scales the background uniformly at start to follow the main camera's aspect and orthographic
 * size.
 */
using UnityEngine;

public class BackgroundResize : MonoBehaviour
{
    private const float default_size = 1.7777778f;
    private void Start()
    {
        float size = Camera.main.aspect / default_size * (Camera.main.orthographicSize / 7);
        transform.localScale = new Vector3(size, size, 1);
    }
}
