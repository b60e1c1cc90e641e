using Xamarin.Forms;

namespace AlnoRo
{
    public class App : Application
    {
        static AlnoRoDatabase database;

        public static AlnoRoDatabase Database
        {
            get
            {
                if (database == null)
                    database = new AlnoRoDatabase();
                return database;
            }
        }

        /// <summary>
        /// A param comes with a tapped notification about assignments and opens their list on top
        /// of the home page.
        /// </summary>
        public App(string param)
        {
            if (Database.GetLogin(0).Result == null)
            {
                MainPage = new LoginPage();
            }
            else
            {
                MainPage = new CoverPage();
                if (param != null)
                    MainPage.Navigation.PushAsync(new EmploymentPage());
            }
        }
    }
}
