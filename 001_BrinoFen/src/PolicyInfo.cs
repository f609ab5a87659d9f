/*
 * Insurance policy data contract; Enp is left out of serialized output when null.
 */
using System;
using System.Runtime.Serialization;

namespace BrinoFen
{
    [Serializable]
    [DataContract(Namespace = "")]
    public class PolicyInfo 
    {
        [DataMember(Name = "Series", Order = 1)]
        public string Series { get; set; }

        [DataMember(Name = "Number", Order = 2)]
        public string Number { get; set; }

        [DataMember(Name = "Enp", Order = 3, EmitDefaultValue = false)]
        public string Enp { get; set; }

        public override string ToString()
        {
            // Enp is not printed, and a null Series leaves a leading space, e.g. " 123456".
            return string.Format("{0} {1}", Series, Number);
        }
    }
}
