/*
 * A space name with an active flag; LoginPage empties the table and then inserts the typed space
 * with Is_Active 1.
 */
using SQLite;

namespace AlnoRo.Database
{
    public class Space
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Space_Name { get; set; }
        public int Is_Active { get; set; }
    }
}
