/*
 * Runs the app end to end against a local SyncServer: logging in, uploading stored answers during
 * sync, and a refused login. Each test resets the store, makes sure the shared server is running,
 * starts a fresh activity through Host.Start, and then polls the store or the console output with
 * Host.Until until the app's background sync has had its effect.
 */
using System;
using System.IO;
using System.Linq;
using AlnoRo.Database;
using Firebase.Iid;
using Xamarin.Forms;
using Xunit;

namespace AlnoRo.Tests
{
    public class SyncTests
    {
        /// <summary>
        /// Created on first use and then shared by every test in this class; it listens on
        /// Host.Port, where PIA_URL points the app, and serves the JSON written to a temp file.
        /// </summary>
        static readonly Lazy<SyncServer.SyncServer> Server = new Lazy<SyncServer.SyncServer>(() =>
        {
            // Days are computed at run time so 11, 12 and 21 stay in the future; 13 lies in the
            // past and 21 belongs to the space other.
            string day1 = AlnoRo.Tools.DateTimeConverter.DateToSync(DateTime.Today.AddDays(1));
            string data = @"{ ""users"": [ { ""email"": ""anna@example.com"", ""password"": ""geheim"", ""space"": ""demo"" } ], ""employments"": [
                { ""id"": ""11"", ""space"": ""demo"", ""lastChange"": ""20261201080000"", ""longName"": ""Müller Logistik GmbH"", ""note"": """", ""day"": """ + day1 + @""", ""from"": ""060000"", ""phone"": ""+49 30 1234"" },
                { ""id"": ""12"", ""space"": ""demo"", ""lastChange"": ""20261201080000"", ""longName"": ""Bäckerei Schulz"", ""day"": """ + day1 + @""" },
                { ""id"": ""13"", ""space"": ""demo"", ""lastChange"": ""20261201080000"", ""longName"": ""Past"", ""day"": ""20200101"" },
                { ""id"": ""21"", ""space"": ""other"", ""lastChange"": ""20261201080000"", ""longName"": ""Nord AG"", ""day"": """ + day1 + @""" } ] }";
            string file = Path.GetTempFileName();
            File.WriteAllText(file, data);
            SyncServer.SyncServer server = new SyncServer.SyncServer(file, Host.Port);
            server.Start();
            return server;
        });

        [Fact]
        public void LoginSubscribesTopicStoresTokenAndDownloadsTheSpacesAssignments()
        {
            Host.Reset();
            // Reading Value starts the server before the app tries to reach it.
            _ = Server.Value;
            Host.Start();
            LoginPage page = (LoginPage)Application.Current.MainPage;
            page.FindByName<Entry>("SpaceEntry").Text = "demo";
            page.FindByName<Entry>("EmailEntry").Text = "anna@example.com";
            page.FindByName<Entry>("PasswordEntry").Text = "geheim";
            page.FindByName<Button>("LoginButton").SendClicked();
            // Waiting for exactly two rows expects only 11 and 12 to be stored, not the past 13 or
            // 21 from the other space.
            Host.Until(() => Host.Store.GetAllEmployments().Result.Count() == 2);

            Assert.IsType<CoverPage>(Application.Current.MainPage);
            Assert.Contains("FCM topic subscribed: demo", Host.Output);
            // The stored token must equal the one Firebase hands out.
            Assert.Equal(FirebaseInstanceId.Instance.Token, Host.Store.GetToken().Result.Token);
            Assert.Equal("anna@example.com", Host.Store.GetLogin(0).Result.Email);
            Assert.Equal("demo", Host.Store.GetActiveSpace().Result.Space_Name);
            AlnoRoEmployment muller = Host.Store.GetAllEmployments().Result.Single(e => e.ID == 11);
            Assert.Equal(new[] { "Müller Logistik GmbH", "+49 30 1234" }, new[] { muller.FIRMA_LANGNAME, muller.Phone });
            Assert.Equal(DateTime.Today.AddDays(1), muller.EINSATZ_TAG);
            Assert.Contains(12, Host.Store.GetAllEmployments().Result.Select(e => e.ID));
        }

        [Fact]
        public void SyncUploadsAnswersKeepsThoseInErrorAndFlagsAssignmentsNoLongerSent()
        {
            DateTime answered = new DateTime(2026, 12, 1, 8, 30, 0);
            // Seeding login 0 skips the login page, so Start goes straight to syncing.
            Host.Reset("anna@example.com");
            Host.Store.InsertEmploymentToDo(new EmploymentToDo { EINSATZ_ID = 12, BESTAETIGT = true, AENDERUNG_AM_UTC = answered }).Wait();
            // 21 belongs to space other, so its upload ends in an error and this to-do must stay
            // for a later sync.
            Host.Store.InsertEmploymentToDo(new EmploymentToDo { EINSATZ_ID = 21, BESTAETIGT = false, AENDERUNG_AM_UTC = answered }).Wait();
            Host.Store.InsertCandidacyToDo(new CandidacyToDo { EINSATZ_ID = 11, BEWORBEN_AM_UTC = answered }).Wait();
            // Employment 50 is not in the server data, so sync flags it Deleted instead of
            // removing it; that flag is what the wait below watches for.
            Host.Store.InsertEmployment(Host.Employment(50, "Gone", 1)).Wait();
            _ = Server.Value;
            Host.Start();
            Host.Until(() => Host.Store.GetAllEmployments().Result.Any(e => e.ID == 50 && e.Deleted));

            Assert.Equal(new[] { 21 }, Host.Store.GetAllEmploymentToDo().Result.Select(t => t.EINSATZ_ID));
            Assert.Empty(Host.Store.GetAllCandidacyToDo().Result);
            // The candidacy goes up as a CHANGE record, and the stored UTC time is sent without
            // conversion, giving 20261201083000.
            Assert.Contains("anna@example.com: 11|CHANGE|20261201083000|| OK", Host.Output);
            AlnoRoEmployment confirmed = Host.Store.GetAllEmployments().Result.Single(e => e.ID == 12);
            // The accepted confirmation for 12 is written back as BESTAETIGT_AM.
            Assert.Equal(answered, confirmed.BESTAETIGT_AM);
            Assert.False(confirmed.Deleted);
        }

        [Fact]
        public void WrongPasswordEndsInAnAlert()
        {
            Host.Reset("anna@example.com", "falsch");
            _ = Server.Value;
            Host.Start();
            // The server refuses the wrong password; the app logs an alert, the output carries
            // 401, and no employments are stored.
            Host.Until(() => Host.Output.Contains("Alert: Synchronisation"));
            Assert.Contains("401", Host.Output);
            Assert.Empty(Host.Store.GetAllEmployments().Result);
        }
    }
}
