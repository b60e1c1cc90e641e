/*
 * Starts the Android app by setting the toolbar layout, reading the package version name,
 * initializing Xamarin.Forms, loading the App with the optional "param" intent extra, and then
 * initializing Firebase. It then registers MessagingCenter handlers so Forms pages can ask for a
 * Firebase topic subscription or for the instance token. The token is sent back as an "InstanceID"
 * message from the current main page.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Gms.Common;
using System.Collections.Generic;
using Firebase.Messaging;
using Android.Util;
using Firebase.Iid;
using Xamarin.Forms;
using Firebase;
using System;


namespace AlnoRo.Droid
{
    [Activity(Label = "AlnoRo", Icon = "@drawable/icon", Theme = "@style/MyCustomTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public static List<int> IDList;
        private string version;
        /// <summary>
        /// Holds the platform's application data folder, resolved once when the class is first
        /// used.
        /// </summary>
        internal static String path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        protected override void OnCreate(Bundle bundle)
        {

            // ToolbarResource is assigned before base.OnCreate so the AppCompat activity can use
            // that layout when it builds its view.
            ToolbarResource = Resource.Layout.toolbar;

            base.OnCreate(bundle);
            var appCtx = this.ApplicationContext;
            // Flags value 0 requests only basic package info, which is enough for VersionName.
            version = appCtx.PackageManager.GetPackageInfo(appCtx.PackageName, 0).VersionName;
            // Forms.Init has to run before any App or page is constructed below.
            global::Xamarin.Forms.Forms.Init(this, bundle);

            new App(null);
            // When the launching intent carries a "param" string it is passed into App; otherwise
            // App receives null.
            string param = Intent.GetStringExtra("param");
            if (param != null)
            {
                LoadApplication(new App(param));
            }
            else
            {
                LoadApplication(new App(null));
            }

            FirebaseApp.InitializeApp(this);

            //*************notifications
            MessagingCenter.Subscribe<LoginPage, string>(this, "FCMTopic", (sender, arg) =>
            {
                 // The topic name sent by LoginPage is subscribed only when Play Services reports
                 // success; otherwise the request is dropped without notice.
                 if (IsPlayServicesAvailable())
                    {
                        Firebase.Messaging.FirebaseMessaging.Instance.SubscribeToTopic(arg);
                }
            });

            MessagingCenter.Subscribe<HomePage>(this, "Get that token!", (sender) =>
             {
                 Log.Info("AlnoRo", "token: " + Firebase.Iid.FirebaseInstanceId.Instance.Token);
                 var current = Xamarin.Forms.Application.Current.MainPage;
                 Log.Debug("AlnoRo", "MainPage Title: " + current.Title);
                 // The page is chosen by its Title, so the reply goes only to a main page titled
                 // "LoginPage" or "CoverPage", and any other page gets no message.
                 if (current.Title == "LoginPage")
                 {
                     MessagingCenter.Send((LoginPage)current, "InstanceID", Firebase.Iid.FirebaseInstanceId.Instance.Token);
                 }
                 else if (current.Title == "CoverPage")
                 {
                     MessagingCenter.Send((CoverPage)current, "InstanceID", Firebase.Iid.FirebaseInstanceId.Instance.Token);
                 }
             });

            // A token request coming from LoginPage is answered only when the main page's Title is
            // "LoginPage".
            MessagingCenter.Subscribe<LoginPage>(this, "Get that token!", (sender) =>
            {
                Log.Debug("AlnoRo", "token: " + Firebase.Iid.FirebaseInstanceId.Instance.Token);
                var current = Xamarin.Forms.Application.Current.MainPage;
                Log.Debug("AlnoRo", "MainPage Title: " + current.Title);
                if (current.Title == "LoginPage")
                {
                    MessagingCenter.Send((LoginPage)current, "InstanceID", Firebase.Iid.FirebaseInstanceId.Instance.Token);
                }
            });

            //***************end              

        }

        //***********notifcations
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            // Any code other than Success counts as unavailable, including states the user could
            // resolve.
            if (resultCode != ConnectionResult.Success)
            {
                return false;
            }

            return true;
        }

    }
}
