using Xamarin.Forms;

namespace AlnoRo.Tools
{
    public static class BackButtonHandlercs
    {
        public static bool DoBack
        {
            get
            {
                // Returns true when the main page is not a NavigationPage or when more than one
                // page is on the stack, that is, when there is somewhere to go back to.
                var navigationPage = Application.Current.MainPage as NavigationPage;
                var activePage = navigationPage?.Navigation.NavigationStack.Count;
                return activePage == null || (activePage > 1 ? true : false);
            }
        }
    }
}
