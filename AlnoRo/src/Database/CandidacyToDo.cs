/*
 * Keyed by the employment id, so each employment holds at most one such row, together with a UTC
 * time.
 */
using System;
using SQLite;

namespace AlnoRo.Database
{
    public class CandidacyToDo
    {
        [PrimaryKey]
        public int EINSATZ_ID { get; set; }
        public DateTime BEWORBEN_AM_UTC { get; set; }
    }
}
