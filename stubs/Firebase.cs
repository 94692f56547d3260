// Stand-in for Firebase (remote settings and analytics service): no console behind it, so the
// remote settings are the defaults the game sets; analytics print one line a call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public static class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        // The continuation runs on the engine's main thread, after the Update of a later frame.
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation) =>
            task.ContinueWith(t => UnityEngine.Host.posted.Enqueue(() => continuation(t)));

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation) =>
            task.ContinueWith(t => UnityEngine.Host.posted.Enqueue(() => continuation(t)));
    }
}

namespace Firebase.RemoteConfig
{
    public class ConfigSettings
    {
        public bool IsDeveloperMode { get; set; }
    }

    public struct ConfigValue
    {
        readonly object value;
        internal ConfigValue(object value) { this.value = value; }
        public double DoubleValue => Convert.ToDouble(value ?? 0, CultureInfo.InvariantCulture);
        public bool BooleanValue => string.Equals(Convert.ToString(value, CultureInfo.InvariantCulture), "true", StringComparison.OrdinalIgnoreCase);
    }

    public static class FirebaseRemoteConfig
    {
        static Dictionary<string, object> defaults = new Dictionary<string, object>();
        static Dictionary<string, object> active = new Dictionary<string, object>();

        public static ConfigSettings Settings { get; set; } = new ConfigSettings();

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            FirebaseRemoteConfig.defaults = new Dictionary<string, object>(defaults);
        }

        public static Task FetchAsync(TimeSpan cacheExpiration) => Task.CompletedTask;

        public static bool ActivateFetched()
        {
            active = new Dictionary<string, object>(defaults);
            return true;
        }

        public static ConfigValue GetValue(string key)
        {
            return new ConfigValue(active.TryGetValue(key, out var v) ? v : null);
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string text;
        public Parameter(string parameterName, string parameterValue) { text = parameterName + "=" + parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters) =>
            Console.WriteLine("Analytics: " + name + " " + string.Join(", ", parameters.Select(p => p.text)));

        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            Console.WriteLine("Analytics: " + name + " " + parameterName + "=" + parameterValue);

        public static void LogEvent(string name, string parameterName, long parameterValue) =>
            Console.WriteLine("Analytics: " + name + " " + parameterName + "=" + parameterValue);

        public static void SetUserProperty(string name, string property) =>
            Console.WriteLine("Analytics: user " + name + "=" + property);
    }
}
