/*
 * Checks app rules that need no server: config lookups with defaults, store saves that replace
 * rows with the same key, the Cloud upload and answer text format, DateTimeConverter's sync
 * strings, alternating list backgrounds, and when the back button may act. Tests that touch the
 * store call Host.Reset first so rows from earlier tests do not leak in.
 */
using System;
using System.Linq;
using AlnoRo.Database;
using AlnoRo.Tools;
using Xamarin.Forms;
using Xunit;

namespace AlnoRo.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ConfigValuesMatchNamesLooselyReadCommaDecimalsAndFallBackToDefaults()
        {
            Host.Reset();
            Host.Store.InsertConfig(new Config { Name = "Count", Value = "5" }).Wait();
            Host.Store.InsertConfig(new Config { Name = "Rate", Value = "1,5" }).Wait();
            Host.Store.InsertConfig(new Config { Name = "Bad", Value = "x" }).Wait();
            // "COUNT" finds "Count", so name matching ignores case; "Bad" holds no number, so the
            // default 7 comes back, just as for a missing name.
            Assert.Equal(5, Host.Store.GetConfigurationInt("COUNT", 0).Result);
            Assert.Equal(7, Host.Store.GetConfigurationInt("Missing", 7).Result);
            Assert.Equal(7, Host.Store.GetConfigurationInt("Bad", 7).Result);
            // "1,5" reads as 1.5, so a comma is accepted as the decimal separator.
            Assert.Equal(1.5f, Host.Store.GetConfigValueFloat("Rate", 0f).Result);
            Assert.Equal(2.5f, Host.Store.GetConfigValueFloat("Missing", 2.5f).Result);
            Assert.Equal(2.5f, Host.Store.GetConfigValueFloat("Bad", 2.5f).Result);
        }

        [Fact]
        public void SavingReplacesTheRowWithTheSameKey()
        {
            Host.Reset("old@example.com");
            // A second save with ID 0 replaces the seeded login rather than adding a second one.
            Host.Store.SaveLogin(new AlnoRoLogin { ID = 0, Email = "new@example.com" }).Wait();
            Assert.Equal(new[] { "new@example.com" }, Host.Store.GetAllLogins().Result.Select(l => l.Email));
            Host.Store.InsertEmploymentToDo(new EmploymentToDo { EINSATZ_ID = 7, BESTAETIGT = true }).Wait();
            // Same EINSATZ_ID, so the second to-do overwrites the first and only BESTAETIGT false
            // remains.
            Host.Store.InsertEmploymentToDo(new EmploymentToDo { EINSATZ_ID = 7, BESTAETIGT = false }).Wait();
            Assert.False(Host.Store.GetAllEmploymentToDo().Result.Single().BESTAETIGT);
            AlnoRoEmployment employment = Host.Employment(7, "Firma", 1);
            employment.Deleted = true;
            Host.Store.InsertEmployment(employment).Wait();
            // Re-inserting ID 7 without the Deleted flag replaces the flagged row.
            Host.Store.InsertEmployment(Host.Employment(7, "Firma", 1)).Wait();
            Assert.False(Host.Store.GetAllEmployments().Result.Single().Deleted);
            // InsertID and InsertAppointment feed the lists read back by GetIDList and
            // GetAngIDList.
            Host.Store.InsertID(employment).Wait();
            Assert.Equal(new[] { 7 }, Host.Store.GetIDList().Result);
            Host.Store.InsertAppointment(new Appointment { ID = 9 }).Wait();
            Assert.Equal(new[] { 9 }, Host.Store.GetAngIDList().Result);
        }

        [Fact]
        public void CloudBuildsUploadRecordsAndSplitsAnswers()
        {
            // Each record is id|MODE|timestamp|| ending in CRLF and appended to the given stack;
            // 12:30:00 on that day becomes 20240501123000, while new DateTime(0) gives an empty
            // timestamp.
            string stack = Cloud.BuildUploadRequestParam("", 7, Cloud.RequestMode.rmConfirm, new DateTime(2024, 5, 1, 12, 30, 0), "");
            stack = Cloud.BuildUploadRequestParam(stack, 8, Cloud.RequestMode.rmDelete, new DateTime(0), "");
            Assert.Equal("7|CONFIRM|20240501123000||\r\n8|DELETE|||\r\n", stack);
            // SplitStack leaves an empty string after the final CRLF, which is filtered out; "?"
            // is no known status and maps to rsUnknown.
            string[] records = Cloud.SplitStack("7|OK\r\n8|error\r\n9|?\r\n").Where(s => s != "").ToArray();
            Assert.Equal(new[] { Cloud.ResponseStatus.rsOK, Cloud.ResponseStatus.rsError, Cloud.ResponseStatus.rsUnknown }, records.Select(r => Cloud.StringToResponseStatus(Cloud.SplitStackItem(r)[1])));
            // Two adjacent # separators give an empty middle field rather than being merged.
            Assert.Equal(new[] { "a", "", "b" }, Cloud.SplitItemData("a##b"));
        }

        [Fact]
        public void DateTimeConverterRoundTripsThroughUtcAndRejectsWrongLengths()
        {
            DateTime local = new DateTime(2024, 5, 1, 14, 30, 15, DateTimeKind.Local);
            // DateTimeToSync converts to UTC by default and SyncToDateTime converts back, so the
            // round trip returns the local value; with false the local digits are written
            // unchanged.
            Assert.Equal(local, DateTimeConverter.SyncToDateTime(DateTimeConverter.DateTimeToSync(local)));
            Assert.Equal("20240501143015", DateTimeConverter.DateTimeToSync(local, false));
            Assert.Equal(local, DateTimeConverter.SyncToTime(DateTimeConverter.TimeToSync(local), local.Date));
            Assert.Equal(DateTime.Today, DateTimeConverter.SyncToDate(DateTimeConverter.DateToSync(DateTime.Today)));
            // DateTime(0) writes as an empty string, and "NULL" or "" read back as DateTime(0).
            Assert.Equal("", DateTimeConverter.DateTimeToSync(new DateTime(0)));
            Assert.Equal(new DateTime(0), DateTimeConverter.SyncToDateTime("NULL"));
            Assert.Equal(new DateTime(0), DateTimeConverter.SyncToDate(""));
            // Inputs of the wrong length throw a plain Exception, the exact type Assert.Throws
            // requires: a date-time needs the 14 digits shown above, a date 8, and the four-digit
            // time "1230" is rejected.
            Assert.Throws<Exception>(() => DateTimeConverter.SyncToDateTime("20240501"));
            Assert.Throws<Exception>(() => DateTimeConverter.SyncToDate("2024051"));
            Assert.Throws<Exception>(() => DateTimeConverter.SyncToTime("1230", DateTime.Today));
        }

        [Fact]
        public void ListViewBackgroundAlternatesByPositionAndRejectsForeignItems()
        {
            object[] items = { new object(), new object(), new object() };
            ListView list = new ListView { ItemsSource = items };
            ListViewBackgroundConverter converter = new ListViewBackgroundConverter();
            // Positions 0, 1 and 2 give White, Silver and White, so the colour follows the item's
            // index in the ListView passed as parameter.
            Assert.Equal(new object[] { Color.White, Color.Silver, Color.White }, items.Select(i => converter.Convert(i, typeof(Color), list, null)));
            // An object that is not in ItemsSource has no position and throws.
            Assert.Throws<InvalidOperationException>(() => converter.Convert(new object(), typeof(Color), list, null));
        }

        [Fact]
        public void BackIsPossibleOffANavigationRootOnlyWhenMorePagesAreStacked()
        {
            NavigationPage navigation = new NavigationPage(new ContentPage());
            // Application.Current is replaced here, shared state that is one more reason tests run
            // one at a time.
            Application.Current = new Application { MainPage = navigation };
            // A NavigationPage holding only its root leaves nothing to pop, so DoBack is false.
            Assert.False(BackButtonHandler.DoBack);
            navigation.PushAsync(new ContentPage()).Wait();
            Assert.True(BackButtonHandler.DoBack);
            // With a main page that is not a NavigationPage, DoBack is true.
            Application.Current.MainPage = new ContentPage();
            Assert.True(BackButtonHandler.DoBack);
        }
    }
}
