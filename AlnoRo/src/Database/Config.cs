/*
 * A name and value setting; the tests store AUFTRAG_BEST_MODE, HIDE_TIMES and others that change
 * the list and detail pages.
 */
namespace AlnoRo.Database
{
    public class Config
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
