/*
 * The saved login. LoginPage always writes it under ID 0, and App looks up ID 0 to choose between
 * LoginPage and CoverPage.
 */
using SQLite;

namespace AlnoRo.Database
{
    public class AlnoRoLogin
    {
        [PrimaryKey]
        public int ID { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
