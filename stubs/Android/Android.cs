// Plain stand-in for the parts of Android that the app's Android head calls; Android can't run here.
// An activity is started by the host through Launch, as Android would start it with its Intent.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        public Intent Intent { get; private set; }
        /// <summary>
        /// Gives the activity itself, unlike Android, where ApplicationContext is the app-wide
        /// Application context.
        /// </summary>
        public Context ApplicationContext => this;
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        /// <summary>
        /// Not an Android method: it stores the Intent and calls OnCreate with a null bundle, with
        /// no OnStart or OnResume after it.
        /// </summary>
        public void Launch(Intent intent)
        {
            Intent = intent;
            OnCreate(null);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }
}

namespace Android.Content
{
    public class Context
    {
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => "AlnoRo.Droid";
    }

    public class Intent
    {
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.TryGetValue(name, out string value) ? value : null;
        }
    }
}

namespace Android.Content.PM
{
    public class PackageManager
    {
        // The versionName of Properties/AndroidManifest.xml.
        public PackageInfo GetPackageInfo(string packageName, int flags) => new PackageInfo { VersionName = "1.0" };
    }

    public class PackageInfo
    {
        public string VersionName { get; set; }
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static void Info(string tag, string msg) => Console.WriteLine(tag + " I: " + msg);
        public static void Debug(string tag, string msg) => Console.WriteLine(tag + " D: " + msg);
    }
}
