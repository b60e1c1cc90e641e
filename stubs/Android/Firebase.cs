// Plain stand-ins for Firebase messaging and Google Play services, which can't run here.
using System;
using Android.Content;

namespace Firebase
{
    public class FirebaseApp
    {
        public static FirebaseApp InitializeApp(Context context) => new FirebaseApp();
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public void SubscribeToTopic(string topic) => Console.WriteLine("FCM topic subscribed: " + topic);
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        // One made-up device token a run.
        public string Token { get; } = Guid.NewGuid().ToString("N");
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// Always returns Success here, whereas the real check reports missing or outdated Play
        /// services.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
    }
}
