/*
 * Boots the app once per test process and gives tests static helpers around it. The module
 * initializer points XDG_CONFIG_HOME at a per-process temp folder and PIA_URL at a loopback port,
 * then initialises Forms. Tests then call Reset to empty or seed the store, Start to launch a
 * fresh MainActivity with the console captured into Output, and Until to wait for the app's
 * background work. All of this is shared static state, so test parallelization is turned off for
 * the assembly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using AlnoRo;
using AlnoRo.Database;
using AlnoRo.Droid;
using Android.Content;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlnoRo.Tests
{
    /// <summary>
    /// Starts the app as AndroidHost does, on a store of its own, with the console captured.
    /// </summary>
    static class Host
    {
        /// <summary>
        /// Set by the field initializer before Init reads it, so PIA_URL and the SyncServer in
        /// SyncTests use the same port.
        /// </summary>
        public static readonly int Port = FreePort();
        public static MainActivity Activity { get; private set; }
        /// <summary>
        /// Replaced by each Start, so Output holds only what was written since the latest launch;
        /// it is null until Start first runs.
        /// </summary>
        static StringWriter output;

        [ModuleInitializer]
        internal static void Init()
        {
            // The process id keeps test processes running at the same time from sharing a folder.
            string folder = Path.Combine(Path.GetTempPath(), "alnoro-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            Environment.SetEnvironmentVariable("PIA_URL", "http://127.0.0.1:" + Port + "/");
            Activity = new MainActivity();
            // Forms.Init needs an activity, so one is created here before any test runs; Start
            // later swaps in a fresh one.
            Forms.Init(Activity, null);
        }

        static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused loopback port, which is read back
            // and then released.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static AlnoRoDatabase Store => App.Database;

        public static string Output => output.ToString();

        /// <summary>
        /// Empties the store and keeps login 0 of the given space when an e-mail is given.
        /// </summary>
        public static void Reset(string email = null, string password = "geheim", string space = "demo")
        {
            // Clears logins, spaces, employments, config, the token and both to-do lists, blocking
            // on each call so the next test starts from an empty store.
            Store.DeleteLogin(new AlnoRoLogin()).Wait();
            Store.ClearSpaces().Wait();
            Store.DeleteAllEmployments().Wait();
            Store.ClearConfig().Wait();
            Store.DeleteToken().Wait();
            foreach (EmploymentToDo todo in Store.GetAllEmploymentToDo().Result)
                Store.DeleteEmploymentToDo(todo).Wait();
            foreach (CandidacyToDo todo in Store.GetAllCandidacyToDo().Result)
                Store.DeleteCandidacyToDo(todo).Wait();
            if (email == null)
                return;
            // Login 0 plus an active space is the seed SyncTests uses to have Start sync without
            // showing the login page.
            Store.SaveLogin(new AlnoRoLogin { ID = 0, Email = email, Password = password }).Wait();
            Store.InsertSpace(new Space { Space_Name = space, Is_Active = 1 }).Wait();
        }

        public static MainActivity Start(string param = null)
        {
            if (Activity != null)
            {
                // Drops the previous activity's handlers for these messages so only the new
                // activity reacts when the pages send them.
                MessagingCenter.Unsubscribe<LoginPage, string>(Activity, "FCMTopic");
                MessagingCenter.Unsubscribe<LoginPage>(Activity, "Get that token!");
                MessagingCenter.Unsubscribe<HomePage>(Activity, "Get that token!");
            }
            output = new StringWriter();
            // Synchronized because the app writes from background work while tests read Output.
            Console.SetOut(TextWriter.Synchronized(output));
            Intent intent = new Intent();
            if (param != null)
                intent.PutExtra("param", param);
            Activity = new MainActivity();
            Activity.Launch(intent);
            return Activity;
        }

        public static Page Current
        {
            get
            {
                Page page = Application.Current.MainPage;
                // Unwraps a NavigationPage to the page on top of its stack; any other main page is
                // returned as is.
                return page is NavigationPage navigation ? navigation.CurrentPage : page;
            }
        }

        /// <summary>
        /// Waits for the app's asynchronous work until the condition holds.
        /// </summary>
        public static void Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 20 ms; after 15 seconds it throws with the captured console output, so a
            // failing test shows what the app logged.
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(15))
                    throw new TimeoutException("Condition not met; output:\n" + Output);
                Thread.Sleep(20);
            }
        }

        public static AlnoRoEmployment Employment(int id, string name, int days, DateTime confirmed = default, DateTime refused = default)
        {
            DateTime day = DateTime.Today.AddDays(days);
            // Example: Employment(7, "Firma", 1) is dated tomorrow with short name "Fir". The name
            // needs at least three characters or Substring throws, and the weekday in Date follows
            // the current culture.
            return new AlnoRoEmployment { ID = id, FIRMA_LANGNAME = name, FIRMA_KURZNAME = name.Substring(0, 3), EINSATZ_TAG = day, Date = day.ToString("ddd dd.MM.yyyy"), Note = "", Phone = "", BESTAETIGT_AM = confirmed, ABGELEHNT_AM = refused };
        }
    }
}
