using System;
using System.Threading.Tasks;

using AlnoRo.Database;
using Xamarin.Forms;

namespace AlnoRo
{
    public partial class EmploymentNotAcceptedTab : ContentPage
    {
        AlnoRoEmployment emp;
        public EmploymentNotAcceptedTab(AlnoRoEmployment inEmp)
        {
            emp = inEmp;
            this.BindingContext = inEmp;
            InitializeComponent();
        }

        private async void Confirm_Clicked(object sender, EventArgs e)
        {
            await Answer(true);
        }

        private async void Refuse_Clicked(object sender, EventArgs e)
        {
            await Answer(false);
        }

        /// <summary>
        /// Stores the answer for the next sync's upload and marks the employment, so the list
        /// regroups it when this page is left.
        /// </summary>
        private async Task Answer(bool confirmed)
        {
            DateTime now = DateTime.UtcNow;
            await App.Database.InsertEmploymentToDo(new EmploymentToDo { EINSATZ_ID = emp.ID, BESTAETIGT = confirmed, AENDERUNG_AM_UTC = now });
            if (confirmed)
                emp.BESTAETIGT_AM = now;
            else
                emp.ABGELEHNT_AM = now;
            await App.Database.UpdateEmployment(emp);
            await Navigation.PopAsync();
        }
    }
}
