using System.IO;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(AlnoRo.Droid.SQLite_Android))]
namespace AlnoRo.Droid
{
    /// <summary>
    /// The store's connection: AlnoRo.db3 in the folder MainActivity names.
    /// </summary>
    public class SQLite_Android : ISQLite
    {
        public SQLiteAsyncConnection GetConnection()
        {
            return new SQLiteAsyncConnection(Path.Combine(MainActivity.path, "AlnoRo.db3"));
        }
    }
}
