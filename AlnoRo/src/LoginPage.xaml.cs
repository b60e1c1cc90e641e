/*
 * Login page that saves the typed login and space, then asks for the device token. It hands over
 * to CoverPage only when the token reply arrives, so without a reply the page stays.
 */
using System;

using AlnoRo.Database;
using Xamarin.Forms;

namespace AlnoRo
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            // MainActivity answers "Get that token!" with the device token while this is the main page.
            MessagingCenter.Subscribe<LoginPage, string>(this, "InstanceID", async (sender, token) =>
            {
                // The token is saved before MainPage is swapped, so it is already stored by the
                // time CoverPage is built.
                await CoverPage.SaveToken(token);
                Application.Current.MainPage = new CoverPage();
            }, this);
        }

        private async void Login_Clicked(object sender, EventArgs e)
        {
            // All three fields need non-blank text; otherwise the method returns before anything
            // is saved, which one of the tests checks.
            if (String.IsNullOrWhiteSpace(SpaceEntry.Text) || String.IsNullOrWhiteSpace(EmailEntry.Text) || String.IsNullOrWhiteSpace(PasswordEntry.Text))
            {
                await DisplayAlert("Anmeldung", "Bitte Space, E-Mail und Passwort eingeben.", "OK");
                return;
            }
            string space = SpaceEntry.Text.Trim();
            // The email is trimmed but the password is kept exactly as typed. ID 0 is the single
            // login row that App looks up.
            await App.Database.SaveLogin(new AlnoRoLogin { ID = 0, Email = EmailEntry.Text.Trim(), Password = PasswordEntry.Text });
            // Clearing the table first leaves the new space as the only row, marked active.
            await App.Database.ClearSpaces();
            await App.Database.InsertSpace(new Space { Space_Name = space, Is_Active = 1 });
            // The topic is the trimmed space, sent before the token request.
            MessagingCenter.Send(this, "FCMTopic", space);
            MessagingCenter.Send(this, "Get that token!");
        }
    }
}
