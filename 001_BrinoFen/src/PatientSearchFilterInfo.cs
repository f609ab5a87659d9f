/*
 * Criteria for finding a patient; each property left null or empty means that criterion is unused.
 */
using System;

namespace BrinoFen
{
    [Serializable]
    public class PatientSearchFilterInfo
    {
        public string PolicyNumber { get; set; }
        public int? DocumentNumber { get; set; }
        public DateTime? BirthDate { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }

        public bool IsEmpty
        {
            get
            {
                // True only when nothing is set: a filter holding just a BirthDate is not empty,
                // and a whitespace-only name counts as set.
                return (string.IsNullOrEmpty(PolicyNumber) && !DocumentNumber.HasValue && !BirthDate.HasValue && string.IsNullOrEmpty(this.FirstName) &&
                        string.IsNullOrEmpty(this.MiddleName) && string.IsNullOrEmpty(this.LastName));
            }
        }
    }
}
