/*
 * Two-part identifier (64-bit Counter, int LpuIn) that ToString writes as "Counter-LpuIn" and
 * Parse reads back.
 */
using System;
using System.Runtime.Serialization;

namespace BrinoFen
{
	[Serializable]
	[DataContract(Namespace = "")]
    public class MitatoId
    {
        [DataMember(Name = "Counter", Order = 1)]
        public Int64 Counter { get; set; }

        [DataMember(Name = "LpuIn", Order = 2)]
        public int LpuIn { get; set; }

        public override string ToString()
        {
            return Counter + "-" + LpuIn;
        }

        public static MitatoId Parse(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            // Splits on every '-', so "12-3" gives two parts, while "-5-3", "5" or "5-3-1" give a
            // different count and are rejected.
            string[] parts = value.Split(new []{'-'});
            if (parts.Length != 2) return null;
            Int64 counter;
            int lpuCode;
            // Non-numeric or out-of-range parts yield null rather than an exception.
            if (!Int64.TryParse(parts[0], out counter) || !int.TryParse(parts[1], out lpuCode)) return null;
            return new MitatoId {Counter = counter, LpuIn = lpuCode};
        }
    }
}
