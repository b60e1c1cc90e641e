/*
 * Lists the stored employments in a grouped ListView and opens a detail page for the tapped one.
 * On each appearance it reads the AUFTRAG_BEST_MODE setting and all employments from App.Database,
 * sorts them by EINSATZ_TAG and rebuilds the groups. In mode 3 every entry goes into one
 * "Zugeteilt" group; otherwise non-deleted entries are split into to-confirm, confirmed and
 * rejected by their ABGELEHNT_AM and BESTAETIGT_AM dates. The tap handler repeats that
 * classification to choose the detail page, so both places must stay in step.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;

namespace AlnoRo
{
    public partial class EmploymentPage : ContentPage
    {
        /// <summary>
        /// These groups are recreated on each OnAppearing outside mode 3 and hold only the entries
        /// from the current build.
        /// </summary>
        private GroupedAlnoRoEmployment confirmedGroup;
        private GroupedAlnoRoEmployment notConfirmedGroup;
        private GroupedAlnoRoEmployment rejectedGroup;

        private ObservableCollection<GroupedAlnoRoEmployment> grouped { get; set; }

        /// <summary>
        /// Holds AUFTRAG_BEST_MODE, which OnAppearing loads asynchronously; until the first load
        /// finishes it is 0, so taps made before then follow the date-based routing.
        /// </summary>
        private int config;
        public EmploymentPage()
        {
            this.InitializeComponent();
            if (Device.RuntimePlatform == Device.iOS)
                this.EmploymentList.SeparatorVisibility = SeparatorVisibility.None;
            this.EmploymentList.ItemTapped += async (sender, e) => {
                AlnoRoEmployment employment = e.Item as AlnoRoEmployment;
                // In mode 3 every employment opens the accepted view titled "Auftrag", whatever
                // its dates.
                if (config == 3)
                {
                    await Navigation.PushAsync(new EmploymentAcceptedTab(employment) { Title = "Auftrag" });
                    ((ListView)sender).SelectedItem = null;
                }
                else
                {
                    // A DateTime of tick 0 counts as unset, the same as null. A rejection date
                    // takes precedence over any confirmation date, so an entry with both opens as
                    // rejected.
                    if (employment.ABGELEHNT_AM != null && employment.ABGELEHNT_AM != new DateTime(0))
                    {
                        await Navigation.PushAsync(new EmploymentAcceptedTab(employment) { Title = "Auftrag abgelehnt"});
                        ((ListView)sender).SelectedItem = null;
                    }
                    else
                    {
                        if (employment.BESTAETIGT_AM == null || employment.BESTAETIGT_AM == new DateTime(0))
                        {
                            await Navigation.PushAsync(new EmploymentNotAcceptedTab(employment));
                            ((ListView)sender).SelectedItem = null;
                        }
                        else
                        {
                            await Navigation.PushAsync(new EmploymentAcceptedTab(employment));
                            ((ListView)sender).SelectedItem = null;
                        }
                    }
                }
            };
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Only clears the selection so the row does not stay highlighted.
            if (e == null) return;
            ((ListView)sender).SelectedItem = null;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // The list is emptied before the awaited database reads, so it stays empty until the
            // new groups are assigned.
            this.EmploymentList.ItemsSource = null;
            grouped = new ObservableCollection<GroupedAlnoRoEmployment>();
            this.config = await App.Database.GetConfigurationInt("AUFTRAG_BEST_MODE", 0);
            
            var empList = await App.Database.GetAllEmployments();
            empList = empList.OrderBy(emp => emp.EINSATZ_TAG);

            if (this.config !=3)
            {
                confirmedGroup = new GroupedAlnoRoEmployment { LongName = "Bestätigt", ShortName = "B" };
                notConfirmedGroup = new GroupedAlnoRoEmployment { LongName = " Zu Bestätigende", ShortName = "ZB"};
                rejectedGroup = new GroupedAlnoRoEmployment { LongName = "Abgelehnt", ShortName = "A" };
                foreach (AlnoRoEmployment employment in empList)
                {
                    if (!employment.Deleted)
                    {
                        if (employment.ABGELEHNT_AM != null && employment.ABGELEHNT_AM != new DateTime(0))
                            rejectedGroup.Add(employment);
                        else
                        {
                            if (employment.BESTAETIGT_AM == null || employment.BESTAETIGT_AM == new DateTime(0))
                                notConfirmedGroup.Add(employment);
                            else
                                confirmedGroup.Add(employment);
                        }
                    }
                }

                // Groups are added in the order to-confirm, confirmed, rejected, and empty groups
                // are left out; for example, two pending entries and one rejected entry give two
                // sections.
                if (notConfirmedGroup.Count() != 0)
                    grouped.Add(notConfirmedGroup);
                if (confirmedGroup.Count() != 0)
                    grouped.Add(confirmedGroup);
                if (rejectedGroup.Count() != 0)
                    grouped.Add(rejectedGroup);

                // The empty-data panel shows only when no group has entries.
                if (grouped.Count != 0)
                {
                    DataStack.IsVisible = false;
                    EmploymentList.IsVisible = true;
                }
                else
                {
                    DataStack.IsVisible = true;
                    EmploymentList.IsVisible = false;
                }
                EmploymentList.ItemsSource = grouped;
            }
            else
            {
                GroupedAlnoRoEmployment working = new GroupedAlnoRoEmployment { LongName = "Zugeteilt", ShortName = "Zg" };
                // This branch neither skips Deleted entries nor toggles the DataStack and
                // EmploymentList visibility.
                foreach(AlnoRoEmployment e in empList)
                {
                    working.Add(e);
                }
                grouped.Add(working);
                EmploymentList.ItemsSource = grouped;
            }
            DependencyService.Get<IOrientationHandler>().ForcePortrait();
            // Inserts a new HomePage directly beneath this page and then removes the bottom page,
            // so [A, EmploymentPage] becomes [HomePage, EmploymentPage] and going back reaches
            // HomePage.
            Navigation.InsertPageBefore(new HomePage(), this);
            Navigation.RemovePage(Navigation.NavigationStack[0]);
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // Popping and returning true marks the back press as handled here.
            Navigation.PopAsync();
            return true;
        }
    }
}
