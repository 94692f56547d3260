using System.Collections;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    private bool shake;
    [SerializeField] private float shakeTime;
    [SerializeField] private float shakeAmount;

    void Awake()
    {
        if (Camera.main == null)
        {
            return;
        }
        // A 4:3 screen gets 8.25 instead of 7, showing more world height.
        Camera.main.orthographicSize = IsIpadScreeen() ? 8.25f : 7f;
    }

    public void CameraShake()
    {
        // Prevents overlapping shakes, which would take an already shaken position as the rest
        // position.
        if (shake)
        {
            return;
        }
        else
        {
            StartCoroutine(Shake());
        }
    }

    IEnumerator Shake()
    {
        shake = true;
        float timer = shakeTime;
        Vector3 savePosition = transform.position;
        while (timer > 0)
        {
            Vector3 shakePosition = Random.insideUnitSphere * shakeAmount;
            // Only x and y are offset so the camera keeps its depth.
            transform.position = savePosition + new Vector3(shakePosition.x, shakePosition.y, 0);

            timer -= Time.deltaTime;
            yield return null;
        }
        transform.position = savePosition;
        shake = false;
    }


    public static bool IsIpadScreeen()
    {
        if (Camera.main == null)
        {
            return false;
        }
        // Tolerance 0.1 accepts aspects from about 1.233 to 1.433; portrait 0.75 never matches.
        float aspectRatio = Camera.main.aspect;
        float ipadAspectRatio = 4.0f / 3.0f; // Chiều rộng / Chiều cao của iPad (tỷ lệ 4:3)

        // So sánh tỷ lệ khung hình của màn hình với tỷ lệ khung hình của iPad
        return Mathf.Abs(aspectRatio - ipadAspectRatio) < 0.1f; // Có thể thay đổi giá trị so sánh phù hợp
    }
}
