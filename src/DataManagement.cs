/*
 * Keeps one object alive across scenes that holds session counters in fields and stored progress
 * flags in PlayerPrefs, and schedules local Android notifications through NotificationManager.
 * Awake sets the static instance, and Start clears notifications left from an earlier run. Pausing
 * or quitting cancels pending notifications and queues two reminders; resuming cancels them again.
 */
using UnityEngine;
using Assets.SimpleAndroidNotifications;
using System;

public class DataManagement : MonoBehaviour
{
    /// <summary>
    /// Set by the first object to run Awake; any later copy destroys its own game object.
    /// </summary>
    public static DataManagement instance = null;
    int winRate;
    int loseRate;
    int reviveCount;
    int currentLevel;

    public int ReviveCount
    {
        get
        {
            return reviveCount;
        }

        set
        {
            reviveCount = value;
        }
    }

    public int WinRate
    {
        get
        {
            return winRate;
        }

        set
        {
            winRate = value;
        }
    }

    public int LoseRate
    {
        get
        {
            return loseRate;
        }

        set
        {
            loseRate = value;
        }
    }

    public int CurrentLevel
    {
        get
        {
            return currentLevel;
        }

        set
        {
            currentLevel = value;
        }
    }

    /// <summary>
    /// Reads PlayerPrefs on every access; a missing key gives PlayerPrefs' default of 0 without
    /// storing anything.
    /// </summary>
    public int UnlockLevel
    {
        get
        {
            return PlayerPrefs.GetInt("UnlockLevel");
        }

        set
        {
            PlayerPrefs.SetInt("UnlockLevel", value);
        }
    }

    public int SkipCount
    {
        get
        {
            // Writing 0 through the setter stores the key on the first read, so it exists from
            // then on; the value returned is 0 either way.
            if (!PlayerPrefs.HasKey("SkipCount"))
            {
                SkipCount = 0;
            }
            return PlayerPrefs.GetInt("SkipCount");
        }
        set
        {
            PlayerPrefs.SetInt("SkipCount", value);
        }
    }

    public int NoAds
    {
        get
        {
            if (!PlayerPrefs.HasKey("NoAds"))
            {
                NoAds = 0;
            }
            return PlayerPrefs.GetInt("NoAds");
        }
        set
        {
            PlayerPrefs.SetInt("NoAds", value);
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        
        DontDestroyOnLoad(gameObject);
    }
    void Start()
    {
        // Only the win and lose counts are reset here; revive count and current level keep their
        // default of 0 until assigned.
        winRate = 0;
        loseRate = 0;

        CancelDisplay();
        CancelNoti();
    }
    
    void OnApplicationPause(bool pauseStatus)
    {
        // Cancelling first stops repeated pauses from stacking duplicates; the two reminders fire
        // 86400 and 259200 seconds after the pause.
        if (pauseStatus)
        {
            CancelNoti();
            SendNoti("Fire and Ice couple need you!", "Please help us to pass this maze.", 86400);
            SendNoti("Fire and Ice couple need you!", "Please help us to pass this maze.", 259200);
        }
        else
        {
            CancelNoti();
        }
    }

    void OnApplicationQuit()
    {
        CancelNoti();
        SendNoti("Fire and Ice couple need you!", "Please help us to pass this maze.", 86400);
        SendNoti("Fire and Ice couple need you!", "Please help us to pass this maze.", 259200);

    }

    public void SendNoti(string title, string message, int seconds)
    {
        // The delay in seconds becomes a TimeSpan, and the fixed colour tints the notification
        // blue.
        NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(seconds), title, message, new Color(0, 0.6f, 1), NotificationIcon.Power, false);
    }

    private void CancelNoti()
    {
        NotificationManager.CancelAll();
    }

    private void CancelDisplay()
    {
        NotificationManager.CancelAllDisplayed();
    }
}
