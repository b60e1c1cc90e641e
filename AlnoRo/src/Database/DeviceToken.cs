/*
 * The ID is generated on insert, and CoverPage.SaveToken empties the table before each insert, so
 * one token row remains.
 */
using SQLite;

namespace AlnoRo.Database
{
    public class DeviceToken
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Token { get; set; }
    }
}
