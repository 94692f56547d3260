/*
 * Loads ad and revive settings from Firebase Remote Config and falls back to values cached in
 * PlayerPrefs. Start checks Firebase dependencies. If they are available, the cached values become
 * remote defaults and a fetch runs. The fetched set is activated even if the fetch failed, and the
 * fields are then refreshed and written back to the cache. The Splash scene moves on to Home only
 * inside that fetch callback; if dependencies fail, only cached values load and the scene is not
 * changed here.
 */
using Firebase.Extensions;
using Firebase.RemoteConfig;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RemoteConfigController : MonoBehaviour
{
    /// <summary>
    /// Each Start assigns this, so the last component to start wins; GetInstance creates one if
    /// none has started.
    /// </summary>
    private static RemoteConfigController instance;

    /// <summary>
    /// These are runtime-only values, not stored with the scene. They are filled from the cache
    /// first and later from the remote config.
    /// </summary>
    [System.NonSerialized]
    public int _AdsTime;
    [System.NonSerialized]
    public int _AdsTimeWin;
    [System.NonSerialized]
    public bool _InternetRequire;
    [System.NonSerialized]
    public bool _StartAds;
    [System.NonSerialized]
    public bool _QuitAds;
    [System.NonSerialized]
    public bool _RewardAds;
    [System.NonSerialized]
    public int _LevelAds;

    [System.NonSerialized]
    public int _ReviveTime;

    private void Start()
    {
        instance = this;
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task =>
        {
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                InitData();
            }
            else
            {
                Debug.LogError(System.String.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                LoadDefaultValue();
            }
        });

        DontDestroyOnLoad(gameObject);
    }

    private void InitData()
    {
        // Cached values from earlier sessions become the remote defaults, so a failed fetch keeps
        // the last saved settings.
        LoadDefaultValue();
        Debug.Log(_AdsTime + "--" + _AdsTimeWin + "--" + _InternetRequire + "--" + _StartAds + "--" + _QuitAds + "--" + _RewardAds + "--" + _LevelAds + "--" + _ReviveTime);

        Dictionary<string, object> defaults = new Dictionary<string, object>();

        defaults.Add("ads_time", _AdsTime);
        defaults.Add("ads_time_win", _AdsTimeWin);
        defaults.Add("internet_require", _InternetRequire);
        defaults.Add("start_ads", _StartAds);
        defaults.Add("quit_ads", _QuitAds);
        defaults.Add("reward_ads", _RewardAds);
        defaults.Add("ads_level", _LevelAds);
        defaults.Add("revive_time", _ReviveTime);
        // This key is registered as a default but never copied to a field; read it through
        // GetValue.
        defaults.Add("default_ads", "admob");

        FirebaseRemoteConfig.SetDefaults(defaults);
        Fetch();
    }

    public void Fetch()
    {
        var setting = FirebaseRemoteConfig.Settings;
        setting.IsDeveloperMode = true;
        FirebaseRemoteConfig.Settings = setting;

        // A zero cache expiration treats any previously fetched values as stale, so each call goes
        // to the server.
        var fetchTask = FirebaseRemoteConfig.FetchAsync(new System.TimeSpan(0));

        fetchTask.ContinueWithOnMainThread(task =>
        {
            if (task.IsCanceled || task.IsFaulted)
            {
                Debug.Log("Fetch failed");
            }
            else
            {
                Debug.Log("Fetch completed");
            }

            // Runs on both outcomes; after a failure, activation leaves the defaults or earlier
            // activated values in place.
            FirebaseRemoteConfig.ActivateFetched();
            RefrectProperties();

            // Only a fetch that finishes while on Splash navigates; later Fetch calls from other
            // scenes just refresh the fields.
            if (SceneManager.GetActiveScene().name == "Splash")
                SceneManager.LoadScene("Home");
        });
    }

    public static RemoteConfigController GetInstance()
    {
        if (instance == null)
        {
            // Start on the new component then runs the Firebase check.
            var obj = new GameObject();
            instance = obj.AddComponent<RemoteConfigController>();
        }

        return instance;
    }

    public static ConfigValue GetValue(string key)
    {
        return FirebaseRemoteConfig.GetValue(key);
    }

    void RefrectProperties()
    {
        // Numbers arrive as doubles, and the cast truncates toward zero, so 2.9 becomes 2.
        _AdsTime = (int)FirebaseRemoteConfig.GetValue("ads_time").DoubleValue;
        _AdsTimeWin = (int)FirebaseRemoteConfig.GetValue("ads_time_win").DoubleValue;
        _InternetRequire = FirebaseRemoteConfig.GetValue("internet_require").BooleanValue;
        _StartAds = FirebaseRemoteConfig.GetValue("start_ads").BooleanValue;
        _QuitAds = FirebaseRemoteConfig.GetValue("quit_ads").BooleanValue;
        _RewardAds = FirebaseRemoteConfig.GetValue("reward_ads").BooleanValue;
        _LevelAds = (int)FirebaseRemoteConfig.GetValue("ads_level").DoubleValue;

        _ReviveTime = (int)FirebaseRemoteConfig.GetValue("revive_time").DoubleValue;

        // Writes the fresh values to the cache, so a later launch without Firebase starts from
        // them.
        SaveDefaultValue();
    }

    private void LoadDefaultValue()
    {
        // The fallbacks 3, 3, 8 and 2 apply only before anything has been saved.
        _AdsTime = PlayerPrefs.GetInt("ads_time", 3);
        _AdsTimeWin = PlayerPrefs.GetInt("ads_time_win", 3);
        // Booleans are cached as bool.ToString text, "True" or "False"; lowering the case lets
        // "True" match, and any other text reads as false.
        _InternetRequire = PlayerPrefs.GetString("internet_require", "false").ToLower() == "true";
        _StartAds = PlayerPrefs.GetString("start_ads", "false").ToLower() == "true";
        _QuitAds = PlayerPrefs.GetString("quit_ads", "false").ToLower() == "true";
        _RewardAds = PlayerPrefs.GetString("reward_ads", "false").ToLower() == "true";
        _LevelAds = PlayerPrefs.GetInt("ads_level", 8);

        _ReviveTime = PlayerPrefs.GetInt("revive_time", 2);
    }

    private void SaveDefaultValue()
    {
        PlayerPrefs.SetInt("ads_time", _AdsTime);
        PlayerPrefs.SetInt("ads_time_win", _AdsTimeWin);
        PlayerPrefs.SetString("internet_require", _InternetRequire.ToString());
        PlayerPrefs.SetString("start_ads", _StartAds.ToString());
        PlayerPrefs.SetString("quit_ads", _QuitAds.ToString());
        PlayerPrefs.SetString("reward_ads", _RewardAds.ToString());
        PlayerPrefs.SetInt("ads_level", _LevelAds);

        PlayerPrefs.SetInt("revive_time", _ReviveTime);
        // Flushes to disk right away instead of waiting for a normal quit.
        PlayerPrefs.Save();
        Debug.Log("Save data");
        Debug.Log(_AdsTime + "--" + _AdsTimeWin + "--" + _InternetRequire + "--" + _StartAds + "--" + _QuitAds + "--" + _RewardAds + "--" + _LevelAds + "--" + _ReviveTime);
    }
}
