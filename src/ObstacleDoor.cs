using UnityEngine;

public class ObstacleDoor : MonoBehaviour
{
    /// <summary>
    /// Called once by its pressure switch; the open door is out of play.
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(false);
    }
}
