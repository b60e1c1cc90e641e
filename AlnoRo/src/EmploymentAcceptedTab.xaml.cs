/*
 * Shows one employment's details and lets the user dial either of its two phone numbers through
 * the Plugin.Messaging phone dialer. The second constructor binds the page to the employment it
 * receives. Each time the page appears, three integer configuration flags from App.Database decide
 * whether the customer-info block is shown, whether the time rows are hidden and whether the short
 * company name is used. Blank note or phone values hide their rows.
 */
using System;
using System.Linq;

using Xamarin.Forms;

using Plugin.Messaging;

namespace AlnoRo
{
    public partial class EmploymentAcceptedTab : ContentPage
    {
        /// <summary>
        /// Starts as an empty employment so the parameterless constructor still leaves an object
        /// here; the other constructor replaces it with the employment it receives.
        /// </summary>
        AlnoRoEmployment emp = new AlnoRoEmployment();
        public EmploymentAcceptedTab()
        {
            InitializeComponent();
        }
        public EmploymentAcceptedTab(AlnoRoEmployment inEmp)
        {
            emp = inEmp;
            this.BindingContext = inEmp;
            InitializeComponent();
        }

        private void Firma_Telefon_Tapped(object sender, System.EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            // Nothing happens when the device reports that it cannot place calls.
            if (phoneDialer.CanMakePhoneCall)
            {
                string phone = emp.Phone;
                // Removes every whitespace character and then turns each plus sign into "00", so
                // "+49 30 123" is dialled as "004930123".
                phone = new string(phone.ToCharArray().Where(c => !Char.IsWhiteSpace(c)).ToArray());
                if (phone.StartsWith("+"))
                {
                    phone = phone.Replace("+", "00");
                }
                phoneDialer.MakePhoneCall(phone);
            }
        }

        private void Est_Telefon_Tapped(object sender, System.EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
            {
                // Applies the same normalisation as the company number, here to Est_Telefon.
                string phone = emp.Est_Telefon;
                phone = new string(phone.ToCharArray().Where(c => !Char.IsWhiteSpace(c)).ToArray());
                if (phone.StartsWith("+"))
                {
                    phone = phone.Replace("+", "00");
                }
                phoneDialer.MakePhoneCall(phone);
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IOrientationHandler>().ForcePortrait();
            // Each flag is read with a default of 0 and acts only when it equals 1; otherwise the
            // controls keep the visibility they already have.
            var siteConf = await App.Database.GetConfigurationInt("SHOW_BEMERKUNG", 0);
            if (siteConf == 1)
            {
                KundenInfoStack.IsVisible = true;
                KundenInfoLabel.IsVisible = true;
                KundenInfoTitle.IsVisible = true;
            }
            var timeConf = await App.Database.GetConfigurationInt("HIDE_TIMES", 0);
            if (timeConf == 1)
            {
                TimeToStack.IsVisible = false;
                TimeToLabel1.IsVisible = false;
                TimeToLabel2.IsVisible = false;
                TimeFromStack.IsVisible = false;
                TimeFromLabel1.IsVisible = false;
                TimeFromLabel2.IsVisible = false;

            }
            var nameConf = await App.Database.GetConfigurationInt("USE_SHORTNAME", 0);
            if (nameConf == 1)
            {
                FirmaName.Text = emp.FIRMA_KURZNAME;
            }
            // The note and phone rows are hidden when their values are empty or contain only
            // whitespace.
            if (emp.Note.Trim() == "")
                NoteStack.IsVisible = false;
            if (emp.Phone.Trim() == "")
                PhoneStack.IsVisible = false;
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // Popping here and returning true marks the back press as handled by this page.
            Navigation.PopAsync();
            return true;
        }
    }
}
