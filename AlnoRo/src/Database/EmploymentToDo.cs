/*
 * An answer waiting for upload, keyed by employment id: BESTAETIGT is true for confirm and false
 * for refuse, with the UTC time of the answer.
 */
using System;
using SQLite;

namespace AlnoRo.Database
{
    public class EmploymentToDo
    {
        [PrimaryKey]
        public int EINSATZ_ID { get; set; }
        public bool BESTAETIGT { get; set; }
        public DateTime AENDERUNG_AM_UTC { get; set; }
    }
}
