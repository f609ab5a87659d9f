/*
 * Holds the data-contract enums used by the service messages. Each member's EnumMember value, not
 * its C# name, is the text written and read on the wire, so renaming a member does not change the
 * contract but changing a Value does.
 */
using System.Runtime.Serialization;

namespace BrinoFen
{
    /// <summary>
    /// A static holder only: the enums are nested, so callers write Enums.ReferralType, Enums.Day
    /// and so on.
    /// </summary>
    public static class Enums
    {
        /// <summary>
        /// Under a DataContract enum only members with EnumMember take part, so serializing an
        /// integer cast such as (CodeState)7 fails.
        /// </summary>
        [DataContract]
        public enum CodeState
        {
            [EnumMember(Value = "New")]
            New,

            [EnumMember(Value = "Distributed")]
            Distributed,

            [EnumMember(Value = "Canceled")]
            Canceled,

            [EnumMember(Value = "Expired")]
            Expired
        }

        /// <summary>
        /// The contract name Weekday differs from the type name. Values count from Monday as "0" to
        /// Sunday as "6", unlike System.DayOfWeek where Sunday is 0, so converting between the two
        /// needs a mapping rather than a plain cast.
        /// </summary>
        [DataContract(Name = "Weekday", Namespace = "http://registry.example/er/integration/mis")]
        public enum Day
        {
            [EnumMember(Value = "0")]
            Monday,

            [EnumMember(Value = "1")]
            Tuesday,

            [EnumMember(Value = "2")]
            Wednesday,

            [EnumMember(Value = "3")]
            Thursday,

            [EnumMember(Value = "4")]
            Friday,

            [EnumMember(Value = "5")]
            Saturday,

            [EnumMember(Value = "6")]
            Sunday
        }

        /// <summary>
        /// Sent as the digit strings "0" to "2" rather than as the names.
        /// </summary>
        [DataContract]
        public enum ReferralType
        {
            [EnumMember(Value = "0")]
            Hospitalization,

            [EnumMember(Value = "1")]
            Survey,

            [EnumMember(Value = "2")]
            Consultation
        }

        [DataContract]
        public enum TeleconState
        {
            [EnumMember(Value = "Pending")]
            Pending,

            [EnumMember(Value = "Declined")]
            Declined,

            [EnumMember(Value = "Accepted")]
            Accepted,

            [EnumMember(Value = "Changed")]
            Changed,

            [EnumMember(Value = "Deleted")]
            Deleted
        }

        [DataContract]
        public enum HomeCallType
        {
            [EnumMember(Value = "Primary")]
            Primary,

            [EnumMember(Value = "Secondary")]
            Secondary, 

            [EnumMember(Value = "Periodic")]
            Periodic, 

            [EnumMember(Value="Patronage")]
            Patronage,

            [EnumMember(Value="Transfer")]
            Transfer
        }

        [DataContract]
        public enum StatusHomeCall
        {
            [EnumMember(Value = "Registered")]
            Registered,

            [EnumMember(Value = "Canceled")]
            Canceled,

            [EnumMember(Value = "MovedToEmergency")]
            MovedToEmergency,

            [EnumMember(Value = "MovedToAmbulance")]
            MovedToAmbulance
        }

        /// <summary>
        /// Shares New, Canceled and Expired with CodeState but is a separate type, so values move
        /// between the two only through a cast or a mapping.
        /// </summary>
        [DataContract]
        public enum WaitState
        {
            [EnumMember(Value = "New")]
            New,

            [EnumMember(Value = "Canceled")]
            Canceled,

            [EnumMember(Value = "Expired")]
            Expired,

            [EnumMember(Value = "Activated")]
            Activated
        }
    }
}
