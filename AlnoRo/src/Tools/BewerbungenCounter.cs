/*
 * Holds a date and a count; the parameterless constructor sets the count to zero, and the other
 * constructor sets only the date.
 */
using System;

namespace AlnoRo.Tools
{
    class BewerbungenCounter
    {
        public BewerbungenCounter()
        {
            counter = 0;
        }
   
        public BewerbungenCounter(DateTime InDate)
        {
            date = InDate;
        }

        public DateTime date { get; set; }
        public int counter { get; set; }
    }
}
