using System;
using System.Linq;
using AlnoRo.Database;
using AlnoRo.Droid;
using Android.Content.PM;
using Xamarin.Forms;
using Xunit;

namespace AlnoRo.Tests
{
    public class AppTests
    {
        /// <summary>
        /// Assumes the current page is a ContentPage whose content is a StackLayout with the
        /// ListView as its second child; any change to that layout breaks every list test here.
        /// </summary>
        static ListView List => (ListView)((StackLayout)((ContentPage)Host.Current).Content).Children[1];

        /// <summary>
        /// Each group becomes its LongName followed by each member's FIRMA_LANGNAME, for example {
        /// "Bestätigt", "Confirmed" }.
        /// </summary>
        static string[][] Groups()
        {
            return List.ItemsSource.Cast<GroupedAlnoRoEmployment>().Select(g => new[] { g.LongName }.Concat(g.Select(e => e.FIRMA_LANGNAME)).ToArray()).ToArray();
        }

        /// <summary>
        /// The list locks portrait once it has filled itself, so that lock tells when it is shown.
        /// </summary>
        static void ShowList(Action touch)
        {
            // Resetting first matters because the previous list already left the activity in
            // Portrait; without it, Until would pass before the new list has loaded.
            Host.Activity.RequestedOrientation = ScreenOrientation.Unspecified;
            touch();
            Host.Until(() => Host.Current is EmploymentPage && Host.Activity.RequestedOrientation == ScreenOrientation.Portrait);
        }

        static void OpenList()
        {
            // Any non-null param works, since App only checks the param for null before pushing
            // EmploymentPage.
            ShowList(() => Host.Start("assignments"));
        }

        [Fact]
        public void StartShowsLoginPageWithoutLogin()
        {
            // A Reset without an email is expected to leave no login at ID 0, which makes App
            // choose LoginPage.
            Host.Reset();
            Host.Start();
            Assert.IsType<LoginPage>(Application.Current.MainPage);
            Assert.Contains("Page shown: LoginPage", Host.Output);
        }

        [Fact]
        public void StartWithParamOpensAssignmentsOverHomeInPortrait()
        {
            Host.Reset("anna@example.com");
            MainActivity activity = Host.Start("assignments");
            Assert.IsType<CoverPage>(Application.Current.MainPage);
            // Portrait is set only after the list has filled, so this also waits for the push made
            // in App's constructor.
            Host.Until(() => activity.RequestedOrientation == ScreenOrientation.Portrait);
            Host.Until(() => Application.Current.MainPage.Navigation.NavigationStack.Select(p => p.GetType()).SequenceEqual(new[] { typeof(HomePage), typeof(EmploymentPage) }));
        }

        [Fact]
        public void LoginWithEmptyFieldAlertsAndSavesNothing()
        {
            Host.Reset();
            Host.Start();
            LoginPage page = (LoginPage)Application.Current.MainPage;
            // The password stays empty, so the blank check in Login_Clicked must return before
            // SaveLogin is called.
            page.FindByName<Entry>("SpaceEntry").Text = "demo";
            page.FindByName<Entry>("EmailEntry").Text = "anna@example.com";
            page.FindByName<Button>("LoginButton").SendClicked();
            Host.Until(() => Host.Output.Contains("Alert: Anmeldung"));
            Assert.Null(Host.Store.GetLogin(0).Result);
            Assert.Same(page, Application.Current.MainPage);
        }

        [Fact]
        public void ListGroupsByStatusInDateOrderWithoutDeletedAndTapsOpenTheirPages()
        {
            Host.Reset("anna@example.com");
            Host.Store.InsertEmployment(Host.Employment(1, "Later open", 3)).Wait();
            Host.Store.InsertEmployment(Host.Employment(2, "Confirmed", 2, confirmed: DateTime.UtcNow)).Wait();
            Host.Store.InsertEmployment(Host.Employment(3, "Refused", 2, confirmed: DateTime.UtcNow, refused: DateTime.UtcNow)).Wait();
            AlnoRoEmployment deleted = Host.Employment(4, "Deleted", 1);
            deleted.Deleted = true;
            Host.Store.InsertEmployment(deleted).Wait();
            Host.Store.InsertEmployment(Host.Employment(5, "Sooner open", 1)).Wait();
            OpenList();
            // The expected order is: open rows by the third argument (id 5 at 1 before id 1 at 3),
            // then confirmed, then refused. Id 3 has both times set and lands under refused, and
            // the deleted id 4 does not appear. The leading space in the first heading is part of
            // the expected text.
            Assert.Equal(new[] { new[] { " Zu Bestätigende", "Sooner open", "Later open" }, new[] { "Bestätigt", "Confirmed" }, new[] { "Abgelehnt", "Refused" } }, Groups());

            // Group 0 row 1 is "Later open", an unanswered row, so the answer page opens for it.
            List.NotifyRowTapped(0, 1, null);
            Host.Until(() => Host.Current is EmploymentNotAcceptedTab);
            Assert.Equal("Later open", ((AlnoRoEmployment)Host.Current.BindingContext).FIRMA_LANGNAME);
            // Popping brings the list back, and ShowList waits for it to refill before the next
            // tap.
            ShowList(() => Host.Current.Navigation.PopAsync().Wait());
            List.NotifyRowTapped(1, 0, null);
            Host.Until(() => Host.Current is EmploymentAcceptedTab);
            Assert.Equal("Auftrag bestätigt", Host.Current.Title);
            ShowList(() => Host.Current.SendBackButtonPressed());
            List.NotifyRowTapped(2, 0, null);
            Host.Until(() => Host.Current is EmploymentAcceptedTab);
            Assert.Equal("Auftrag abgelehnt", Host.Current.Title);
        }

        [Fact]
        public void ListInModeThreeIsOneGroupOfAllAndOpensDetails()
        {
            Host.Reset("anna@example.com");
            // With AUFTRAG_BEST_MODE set to 3, the list is expected as a single "Zugeteilt" group
            // that also holds deleted rows.
            Host.Store.InsertConfig(new Config { Name = "AUFTRAG_BEST_MODE", Value = "3" }).Wait();
            Host.Store.InsertEmployment(Host.Employment(1, "Open", 1)).Wait();
            AlnoRoEmployment deleted = Host.Employment(2, "Deleted", 2);
            deleted.Deleted = true;
            Host.Store.InsertEmployment(deleted).Wait();
            OpenList();
            Assert.Equal(new[] { new[] { "Zugeteilt", "Open", "Deleted" } }, Groups());
            List.NotifyRowTapped(0, 0, null);
            Host.Until(() => Host.Current is EmploymentAcceptedTab);
            Assert.Equal("Auftrag", Host.Current.Title);
        }

        [Fact]
        public void ConfirmAndRefuseStoreTheAnswerAndRegroup()
        {
            Host.Reset("anna@example.com");
            Host.Store.InsertEmployment(Host.Employment(1, "First", 1)).Wait();
            Host.Store.InsertEmployment(Host.Employment(2, "Second", 2)).Wait();
            OpenList();
            List.NotifyRowTapped(0, 0, null);
            Host.Until(() => Host.Current is EmploymentNotAcceptedTab);
            // Confirm stores the answer and pops the page, and ShowList waits for the regrouped
            // list to return.
            ShowList(() => Host.Current.FindByName<Button>("ConfirmButton").SendClicked());
            // After "First" is confirmed, "Second" is the only open row and sits at group 0 row 0
            // again.
            List.NotifyRowTapped(0, 0, null);
            Host.Until(() => Host.Current is EmploymentNotAcceptedTab);
            ShowList(() => Host.Current.FindByName<Button>("RefuseButton").SendClicked());

            Assert.Equal(new[] { new[] { "Bestätigt", "First" }, new[] { "Abgelehnt", "Second" } }, Groups());
            EmploymentToDo[] todos = Host.Store.GetAllEmploymentToDo().Result.OrderBy(t => t.EINSATZ_ID).ToArray();
            Assert.Equal(new[] { true, false }, todos.Select(t => t.BESTAETIGT));
            AlnoRoEmployment first = Host.Store.GetAllEmployments().Result.Single(e => e.ID == 1);
            // Answer writes the same UtcNow value to the stored answer and to the employment, so
            // the two compare equal.
            Assert.Equal(todos[0].AENDERUNG_AM_UTC, first.BESTAETIGT_AM);
            // The window of one minute before now only checks that the time is a recent UTC time.
            Assert.InRange(todos[0].AENDERUNG_AM_UTC, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        }

        [Fact]
        public void DetailsFollowTheSettingsHideEmptyPartsAndDialThePhone()
        {
            Host.Reset("anna@example.com");
            Host.Store.InsertConfig(new Config { Name = "SHOW_BEMERKUNG", Value = "1" }).Wait();
            Host.Store.InsertConfig(new Config { Name = "HIDE_TIMES", Value = "1" }).Wait();
            Host.Store.InsertConfig(new Config { Name = "USE_SHORTNAME", Value = "1" }).Wait();
            AlnoRoEmployment withPhone = Host.Employment(1, "Müller GmbH", 1, confirmed: DateTime.UtcNow);
            withPhone.Phone = "+49 30 1234";
            Host.Store.InsertEmployment(withPhone).Wait();
            AlnoRoEmployment withNote = Host.Employment(2, "Schulz AG", 2, confirmed: DateTime.UtcNow);
            withNote.Note = "Tor 3";
            Host.Store.InsertEmployment(withNote).Wait();
            OpenList();
            List.NotifyRowTapped(0, 0, null);
            // Waits until the name shows "Mül", the expected short form under USE_SHORTNAME, and
            // the empty note section is hidden.
            Host.Until(() => Host.Current is EmploymentAcceptedTab page && page.FindByName<Label>("FirmaName").Text == "Mül" && !page.FindByName<StackLayout>("NoteStack").IsVisible);
            Page details = Host.Current;
            Assert.True(details.FindByName<StackLayout>("KundenInfoStack").IsVisible && details.FindByName<Label>("KundenInfoLabel").IsVisible);
            Assert.False(details.FindByName<StackLayout>("TimeFromStack").IsVisible || details.FindByName<StackLayout>("TimeToStack").IsVisible);
            StackLayout phone = details.FindByName<StackLayout>("PhoneStack");
            Assert.True(phone.IsVisible);
            ((TapGestureRecognizer)phone.GestureRecognizers[0]).SendTapped(phone);
            // "+49 30 1234" is expected to be dialled as "0049301234": the plus becomes 00 and the
            // spaces are dropped.
            Assert.Contains("Dialing 0049301234", Host.Output);

            ShowList(() => details.SendBackButtonPressed());
            // Both rows are confirmed, so they share group 0, and "Schulz AG" (2) comes after
            // "Müller GmbH" (1) as row 1.
            List.NotifyRowTapped(0, 1, null);
            // This row has no phone, so PhoneStack must be hidden, while its note is shown because
            // SHOW_BEMERKUNG is set.
            Host.Until(() => Host.Current is EmploymentAcceptedTab page && !page.FindByName<StackLayout>("PhoneStack").IsVisible);
            Assert.True(Host.Current.FindByName<StackLayout>("NoteStack").IsVisible);
        }
    }
}
