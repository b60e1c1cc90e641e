/*
 * A record holding only an integer ID, with no key attribute.
 */
namespace AlnoRo.Database
{
    public class Appointment
    {
        public int ID { get; set; }
    }
}
