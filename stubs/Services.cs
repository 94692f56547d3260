// Stand-ins for the outside services: the analytics tracker, the ad network, the store, the phone's
// notifications and the Anima2D renderer. None is rebuilt; each does the plain part the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

// The analytics tracker: one printed line a call.
public class GoogleAnalyticsV4
{
    public static GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) =>
        Console.WriteLine($"GA: {eventCategory} / {eventAction} / {eventLabel} / {value}");
}

// The ad network: nothing is loaded until InitAds; a loaded rewarded ad is watched to its end.
public class MyAdvertisement
{
    public static MyAdvertisement instance = new MyAdvertisement();
    bool loaded;

    public void InitAds() => loaded = true;
    public bool IsReady() => loaded;
    public bool IsReadySkip() => loaded;
    public void ShowAdUnit(string placement) => Console.WriteLine("Ad shown: " + placement);

    public void ShowReward(Action onSuccess, Action onFail, string placement)
    {
        if (!loaded)
        {
            onFail?.Invoke();
            return;
        }
        Console.WriteLine("Rewarded ad watched: " + placement);
        onSuccess?.Invoke();
    }
}

// The store: every purchase stays unpaid unless a test's own call completes it.
public class InAppPurchase
{
    public static InAppPurchase instance = new InAppPurchase();
    Action pending;

    public void BuyProduct(int index, Action onSuccess)
    {
        pending = onSuccess;
        Console.WriteLine("Purchase of product " + index + " did not complete");
    }

    /// <summary>For a test only: the store answers that the last purchase was paid.</summary>
    public void CompletePurchaseForTest() => pending?.Invoke();
}

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Power }

    // The phone's notification service: reminders are kept in lists the host can read.
    public static class NotificationManager
    {
        public static readonly List<(TimeSpan delay, string title, string message)> Scheduled = new List<(TimeSpan, string, string)>();
        public static readonly List<(TimeSpan delay, string title, string message)> Displayed = new List<(TimeSpan, string, string)>();

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon, bool silent)
        {
            Scheduled.Add((delay, title, message));
            return Scheduled.Count;
        }

        public static void CancelAll() => Scheduled.Clear();
        public static void CancelAllDisplayed() => Displayed.Clear();
    }
}

namespace Anima2D
{
    // The Anima2D add-on renderer: keeps its colour and sorting layer.
    public class SpriteMeshInstance : MonoBehaviour
    {
        public Color color = Color.white;
        public string sortingLayerName = "Default";
    }
}
