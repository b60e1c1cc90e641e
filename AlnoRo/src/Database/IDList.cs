/*
 * Holds only an integer ID, with no key attribute.
 */
namespace AlnoRo.Database
{
    public class IDList
    {
        public int ID { get; set; }
    }
}
