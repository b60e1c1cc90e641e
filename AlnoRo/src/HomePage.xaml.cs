/*
 * Home page that asks for the device token and runs the pending sync work each time it appears,
 * showing an alert if that work throws. Its button pushes the assignment list.
 */
using System;

using AlnoRo.Tools;
using Xamarin.Forms;

namespace AlnoRo
{
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Being async void, any exception that escapes here cannot reach a caller, so the try
        /// below catches every failure and shows it as an alert.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // MainActivity replies on "InstanceID", which CoverPage handles by saving the token.
            MessagingCenter.Send(this, "Get that token!");
            try
            {
                // This runs again whenever the page reappears, for example after the assignment
                // list is popped, so answers given there are processed on return.
                await new HandleToDo().HandleTODOs();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Synchronisation", "Die Synchronisation ist fehlgeschlagen: " + ex.Message, "OK");
            }
        }

        private async void Employment_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new EmploymentPage());
        }
    }
}
