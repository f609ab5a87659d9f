/*
 * Values a patient enters to log in: document, policy, card number, birth date and LPU id.
 */
using System;

namespace BrinoFen
{
    [Serializable]
    public class PatientLoginDataInfo
    {
        public string DocumentNumber { get; set; }
        public string PolicyNumber { get; set; }
        public DateTime BirthDate { get; set; }
        public string CardNumber { get; set; }
        public int LpuId { get; set; }

        public override string ToString() 
        {
            // Omits CardNumber and LpuId; the date follows the current culture's short format.
            return String.Format(
                "№ документа: {0}, № полиса: {1}, дата рождения: {2}",
                this.DocumentNumber, this.PolicyNumber, this.BirthDate.ToShortDateString());
        }
    }
}
