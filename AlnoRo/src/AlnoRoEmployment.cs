/*
 * One assignment row of the SQLite store. EmploymentNotAcceptedTab stamps BESTAETIGT_AM or
 * ABGELEHNT_AM with the UTC time of the user's answer and saves the row back through
 * UpdateEmployment.
 */
using System;
using SQLite;

namespace AlnoRo
{
    public class AlnoRoEmployment
    {
        /// <summary>
        /// The key is not AutoIncrement, so each row keeps the ID its creator gives it, and a
        /// second row with the same ID cannot be inserted.
        /// </summary>
        [PrimaryKey]
        public int ID { get; set; }
        public DateTime LAST_CHANGE { get; set; }
        public string FIRMA_KURZNAME { get; set; }
        public string FIRMA_LANGNAME { get; set; }
        public string Department { get; set; }
        public string ADR_LAND { get; set; }
        public string ADR_PLZ { get; set; }
        public string City { get; set; }
        public string ADR_STRASSE { get; set; }
        public string Note { get; set; }
        public DateTime EINSATZ_TAG { get; set; }
        public string Date { get; set; }
        public string EINSATZ_VON { get; set; }
        public string EINSATZ_BIS { get; set; }
        public string Time { get; set; }
        public DateTime EINSATZ_PAUSE { get; set; }
        public string Phone { get; set; }
        public string Est_Telefon { get; set; }
        public string Job { get; set; }
        /// <summary>
        /// Only one of this and ABGELEHNT_AM is written per answer; the other keeps whatever value
        /// it already had.
        /// </summary>
        public DateTime BESTAETIGT_AM { get; set; }
        public DateTime ABGELEHNT_AM { get; set; }
        public string KUNDEN_INFO { get; set; }
        public bool Deleted { get; set; }
    }
}
