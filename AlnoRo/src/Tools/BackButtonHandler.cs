/*
 * Tells whether back navigation should go ahead: true when the main page is not a NavigationPage,
 * or when its stack holds more than one page.
 */
using Xamarin.Forms;

namespace AlnoRo.Tools
{
    public static class BackButtonHandler
    {
        public static bool DoBack
        {
            get
            {
                var navigationPage = Application.Current.MainPage as NavigationPage;
                var pageCount = navigationPage?.Navigation.NavigationStack.Count;
                return pageCount == null || pageCount > 1;
            }
        }
    }
}
