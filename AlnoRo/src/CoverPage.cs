using System.Threading.Tasks;

using AlnoRo.Database;
using Xamarin.Forms;

namespace AlnoRo
{
    /// <summary>
    /// The main page once logged in: the navigation that holds HomePage.
    /// </summary>
    public class CoverPage : NavigationPage
    {
        public CoverPage() : base(new HomePage())
        {
            Title = "CoverPage";
            MessagingCenter.Subscribe<CoverPage, string>(this, "InstanceID", async (sender, token) => await SaveToken(token), this);
        }

        /// <summary>
        /// Keeps one device token, the one received last.
        /// </summary>
        public static async Task SaveToken(string token)
        {
            await App.Database.DeleteToken();
            await App.Database.InsertToken(new DeviceToken { Token = token });
        }
    }
}
