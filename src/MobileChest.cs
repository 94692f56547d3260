/*
 * On Awake, erases every saved preference and then stores a fixed unlock level.
 */
using UnityEngine;

public class MobileChest : MonoBehaviour
{
    private void Awake()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("UnlockLevel", 53);
    }

}
