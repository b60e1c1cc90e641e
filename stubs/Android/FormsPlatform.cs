// Plain stand-in for Xamarin.Forms' Android platform, which needs Android: no renderer draws anything.
// In the renderer's place it sends Appearing and Disappearing as a phone would, writes each page
// shown and each alert to the console, and answers the alert with its cancel button.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Runs the action at once on the calling thread, unlike Xamarin.Forms on Android,
            /// which posts it to the UI thread.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => action();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public Color GetNamedColor(string name) => Color.Default;
            /// <summary>
            /// Every named font size is 14 here, while Android gives different sizes for Small,
            /// Large and the other named sizes.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
            public void OpenUriAction(Uri uri) => Console.WriteLine("Open " + uri);
            public void QuitApplication() => Environment.Exit(0);
            /// <summary>
            /// Throws, so Device.StartTimer fails here, while on Android it runs the callback
            /// repeatedly until the callback returns false.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int ToolbarResource { get; set; }

        static FormsAppCompatActivity()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(FormsAppCompatActivity), Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine("Alert: " + alert.Title + ": " + alert.Message + " [" + alert.Cancel + "]");
                alert.SetResult(false);
            });
        }

        protected void LoadApplication(Application application)
        {
            application.PageAppearing += (sender, page) => Console.WriteLine("Page shown: " + page.GetType().Name + " \"" + page.Title + "\"");
            application.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    ((Application)sender).MainPage?.SendDisappearing();
            };
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(((Application)sender).MainPage);
            };
            Show(application.MainPage);
        }

        static void Show(Page page)
        {
            if (page is NavigationPage navigation)
            {
                navigation.Pushed += (sender, e) =>
                {
                    var stack = navigation.Navigation.NavigationStack;
                    stack[stack.Count - 2].SendDisappearing();
                    Appear(e.Page);
                };
                navigation.Popped += (sender, e) =>
                {
                    e.Page.SendDisappearing();
                    Appear(navigation.CurrentPage);
                };
            }
            Appear(page);
        }

        static void Appear(Page page)
        {
            for (Page shown = page; shown != null; shown = (shown as IPageContainer<Page>)?.CurrentPage)
                ((IVisualElementController)shown).IsPlatformEnabled = true;
            page.SendAppearing();
        }
    }
}
