/*
 * Gives shared code a SQLite connection for the platform; the Android side registers its
 * implementation with DependencyService.
 */
using SQLite;

namespace AlnoRo
{
    public interface ISQLite
    {
        SQLiteAsyncConnection GetConnection();
    }
}
