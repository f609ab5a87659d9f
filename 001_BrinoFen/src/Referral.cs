/*
 * Defines the data contracts the adapter service exchanges. Request types use the integration
 * namespace, while payload types such as Referral, Wait and TeleconRequest use the empty
 * namespace. Each response type passes one payload type, or none, to an AdapterERServiceResponse
 * base. The serializer writes members in ascending Order, so the Order values fix element sequence
 * regardless of declaration order, and Name arguments set the element names callers see. Absent
 * value-type members such as int, bool and DateTime read as their defaults, while absent reference
 * members read as null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BrinoFen.DataAccessLayersFER;

namespace BrinoFen
{
    /// <summary>
    /// The empty namespace keeps the Referral element unqualified. The data-contract attributes,
    /// not [Serializable], decide what DataContractSerializer writes.
    /// </summary>
    [DataContract(Namespace = "")]
    [Serializable]
    public class Referral
    {
        /// <summary>
        /// The data-contract serializer does not run constructors when it rebuilds an object, so
        /// any setup added here would be skipped on deserialization.
        /// </summary>
        public Referral()
        {
        }

        /// <summary>
        /// These Name values equal the property names, so they only hold the element names fixed if
        /// a property is ever renamed.
        /// </summary>
        [DataMember(Name = "Id", Order = 1)]
        public string Id { get; set; }

        [DataMember(Name = "Staff", Order = 2)]
        public MedicalStaffInfo Staff { get; set; }

        [DataMember(Name = "TargetLpu", Order = 3)]
        public LpuInfo TargetLpu { get; set; }

        [DataMember(Name = "Specialization", Order = 4)]
        public SpecializationInfo Specialization { get; set; }

        /// <summary>
        /// Written as "0", "1" or "2" through the EnumMember values of ReferralType.
        /// </summary>
        [DataMember(Name = "Type", Order = 5)]
        public Enums.ReferralType Type { get; set; }

        [DataMember(Name = "Reason", Order = 6)]
        public string Reason { get; set; }

        [DataMember(Name = "MKB", Order = 7)]
        public string MKB { get; set; }

        /// <summary>
        /// An int, so a missing element reads as 0 and cannot be told apart from an explicit 0.
        /// SocialStatusId behaves the same way.
        /// </summary>
        [DataMember(Name = "BenefitId", Order = 8)]
        public int BenefitId { get; set; }

        [DataMember(Name = "ChiefFio", Order = 9)]
        public string ChiefFio { get; set; }

        [DataMember(Name = "SourceLpuCardNumber", Order = 10)]
        public string SourceLpuCardNumber { get; set; }

        [DataMember(Name = "SocialStatusId", Order = 11)]
        public int SocialStatusId { get; set; }

        [DataMember(Name = "Patient", Order = 12)]
        public PatientInfo Patient { get; set; }

        [DataMember(Name = "PatientLocation", Order = 13)]
        public Address PatientLocation { get; set; }

        [DataMember(Name = "Appointment", Order = 14)]
        public AppointmentInfo Appointment { get; set; }

        [DataMember(Name = "State", Order = 15)]
        public ReferralStateType State { get; set; }

        [DataMember(Name = "RejectReason", Order = 16)]
        public string RejectReason { get; set; }
    }

    /// <summary>
    /// Request types sit in the integration namespace, so incoming elements must be qualified with
    /// it; elements in another namespace do not bind and leave members at their defaults.
    /// </summary>
    [DataContract(Namespace = "http://registry.example/er/integration/mis")]
    [Serializable]
    public class CreateWaitRequest
    {
        [DataMember(Order = 1)]
        public int LpuId { get; set; }

        [DataMember(Order = 2)]
        public string PatientPolicyNumber { get; set; }

        [DataMember(Order = 3)]
        public string PatientDocumentNumber { get; set; }

        [DataMember(Order = 4)]
        public DateTime PatientBirthday { get; set; }

        /// <summary>
        /// The date and time bounds are four separate DateTime members, and this contract does not
        /// check that any From value precedes its Till.
        /// </summary>
        [DataMember(Order = 5)]
        public DateTime DateFrom { get; set; }

        [DataMember(Order = 6)]
        public DateTime DateTill { get; set; }

        [DataMember(Order = 7)]
        public DateTime TimeFrom { get; set; }

        [DataMember(Order = 8)]
        public DateTime TimeTill { get; set; }

        [DataMember(Order = 9)]
        public int SpecializationId { get; set; }

        [DataMember(Order = 10)]
        public int StaffId { get; set; }

        /// <summary>
        /// Each entry is serialized through Enums.Day, from "0" for Monday up to "6" for Sunday. A
        /// null list is written as a nil element, and an empty list as an element with no children.
        /// </summary>
        [DataMember(Order = 11)]
        public List<Enums.Day> Weekdays { get; set; }
    }

    [DataContract(Namespace = "http://registry.example/er/integration/mis")]
    [Serializable]
    public class DeclineReferralRequest
    {
        [DataMember(Order = 1)]
        public int Id { get; set; }

        [DataMember(Order = 2)]
        public string RejectReason { get; set; }
    }

    /// <summary>
    /// Unlike the neighbouring request types, this one has no [Serializable], so only data-contract
    /// serialization applies to it.
    /// </summary>
    [DataContract(Namespace = "http://registry.example/er/integration/mis")]
    public class DeclineTeleconRequestRequest
    {
        [DataMember(Order = 1)]
        public int Id { get; set; }

        [DataMember(Order = 2)]
        public string Reason { get; set; }
    }

    [DataContract(Namespace = "http://registry.example/er/integration/mis")]
    [Serializable]
    public class DeleteHomeCallRequest
    {
        /// <summary>
        /// Id is a string here, while DeleteWaitRequest and DeclineReferralRequest take an int Id,
        /// so callers pass the home call identifier as text.
        /// </summary>
        [DataMember(Order = 1)]
        public string Id { get; set; }

        [DataMember(Order = 2)]
        public string RejectReason { get; set; }
    }

    [DataContract(Namespace = "http://registry.example/er/integration/mis")]
    [Serializable]
    public class DeleteWaitRequest
    {
        [DataMember(Order = 1)]
        public int Id { get; set; }

        [DataMember(Order = 2)]
        public string RejectReason { get; set; }
    }

    [DataContract(Namespace = "http://registry.example/er/integration/mis")]
    [Serializable]
    public class DistributeReferralRequest
    {
        [DataMember(Order = 1)]
        public int Id { get; set; }

        /// <summary>
        /// A long, wider than the int referral Id, so appointment identifiers beyond the int range
        /// still fit.
        /// </summary>
        [DataMember(Order = 2)]
        public long AppontmentId { get; set; }
    }

    /// <summary>
    /// On the wire the element is named Telerequest, not after the class.
    /// </summary>
    [DataContract(Name = "Telerequest", Namespace = "")]
    [Serializable]
    public class TeleconRequest
    {
        public TeleconRequest()
        {
        }

        [DataMember(Order = 1)]
        public int Id { get; set; }

        [DataMember(Order = 2)]
        public int TeleconId { get; set; }

        [DataMember(Order = 3)]
        public MedicalStaffInfo Staff { get; set; }

        [DataMember(Order = 4)]
        public string Name { get; set; }

        [DataMember(Order = 5)]
        public string Description { get; set; }

        [DataMember(Order = 6)]
        public DateTime DateFrom { get; set; }

        [DataMember(Order = 7)]
        public DateTime DateTill { get; set; }

        [DataMember(Order = 8)]
        public DateTime TimeFrom { get; set; }

        [DataMember(Order = 9)]
        public DateTime TimeTill { get; set; }

        [DataMember(Order = 10)]
        public LpuInfo TargetLpu { get; set; }

        [DataMember(Order = 11)]
        public SpecializationInfo TargetSpecialization { get; set; }

        [DataMember(Order = 12)]
        public MedicalStaffInfo TargetStaff { get; set; }

        [DataMember(Order = 13)]
        public string RejectReason { get; set; }

        /// <summary>
        /// A bool, so an absent element reads as false and the request is treated as not urgent.
        /// </summary>
        [DataMember(Order = 14)]
        public bool IsUrgent { get; set; }

        /// <summary>
        /// Serialized through TeleconState's EnumMember values, which match the member names.
        /// </summary>
        [DataMember(Order = 15)]
        public Enums.TeleconState State { get; set; }

        [DataMember(Order = 16)]
        public DateTime RegisteredAt { get; set; }
    }

    /// <summary>
    /// Adds no members, so its serialized form is exactly what AdapterERServiceResponse carries,
    /// placed in the empty namespace.
    /// </summary>
    [DataContract(Namespace = "")]
    public class AcceptTeleconRequestResponse : AdapterERServiceResponse
    {
        public AcceptTeleconRequestResponse()
        {
        }
    }

    [DataContract(Namespace = "")]
    public class ActivateWaitResponse : AdapterERServiceResponse
    {
        public ActivateWaitResponse()
        {
        }
    }

    /// <summary>
    /// Identificate is the payload type for the create responses; CreateReferralResponse and
    /// CreateWaitResponse use the same one.
    /// </summary>
    [DataContract(Namespace = "")]
    public class CreateHomeCallResponse : AdapterERServiceResponse<Identificate>
    {
        public CreateHomeCallResponse()
        {
        }
    }

    [DataContract(Namespace = "")]
    public class CreateReferralResponse : AdapterERServiceResponse<Identificate>
    {
        public CreateReferralResponse()
        {
        }
    }

    [DataContract(Namespace = "")]
    public class CreateWaitResponse : AdapterERServiceResponse<Identificate>
    {
        public CreateWaitResponse()
        {
        }
    }

    /// <summary>
    /// One of two responses built on ResultType, alongside DistributeReferralResponse, and both are
    /// also marked [Serializable].
    /// </summary>
    [DataContract(Namespace = "")]
    [Serializable]
    public class DeclineReferralResponse : AdapterERServiceResponse<ResultType>
    {
        public DeclineReferralResponse()
        {
        }
    }

    [DataContract(Namespace = "")]
    public class DeclineTeleconRequestResponse : AdapterERServiceResponse
    {
        public DeclineTeleconRequestResponse()
        {
        }
    }

    [DataContract(Namespace = "")]
    public class DeleteHomeCallResponse : AdapterERServiceResponse
    {
        public DeleteHomeCallResponse()
        {
        }
    }

    [DataContract(Namespace = "")]
    public class DeleteWaitResponse : AdapterERServiceResponse
    {
        public DeleteWaitResponse()
        {
        }
    }

    [DataContract(Namespace = "")]
    [Serializable]
    public class DistributeReferralResponse : AdapterERServiceResponse<ResultType>
    {
        public DistributeReferralResponse()
        {
        }
    }

    /// <summary>
    /// List payloads such as this one serialize as a collection element of repeated items, so a
    /// null list and an empty list produce different output.
    /// </summary>
    [DataContract(Namespace = "")]
    public class GetHomeCallsByLpuResponse : AdapterERServiceResponse<List<HomeCallInfo>>
    {
        public GetHomeCallsByLpuResponse()
        {
        }
    }

    [DataContract(Namespace = "")]
    public class GetHomeMedicalStaffsResponse : AdapterERServiceResponse<List<HomeMedicalStaffInfo>>
    {
        public GetHomeMedicalStaffsResponse()
        {
        }
    }

    [DataContract(Namespace = "")]
    public class GetReferralResponse : AdapterERServiceResponse<Referral>
    {
        public GetReferralResponse()
        {
        }
    }

    [DataContract(Namespace = "")]
    public class GetReferralsResponse : AdapterERServiceResponse<List<Referral>>
    {
        public GetReferralsResponse()
        {
        }
    }

    [DataContract(Namespace = "")]
    public class GetTeleconRequestsByLpuResponse : AdapterERServiceResponse<List<TeleconRequest>>
    {
        public GetTeleconRequestsByLpuResponse()
        {
        }
    }

    [DataContract(Namespace = "")]
    public class GetTimeTableHomeCallResponse : AdapterERServiceResponse<List<TimeTableHomeCall>>
    {
        public GetTimeTableHomeCallResponse()
        {
        }
    }

    /// <summary>
    /// On the wire this type is named TimeTable.
    /// </summary>
    [DataContract(Name = "TimeTable", Namespace = "")]
    [Serializable]
    public class TimeTableHomeCall
    {
        /// <summary>
        /// Uses Enums.Day, so Monday travels as "0".
        /// </summary>
        [DataMember(Order = 1)]
        public Enums.Day Weekday { get; set; }

        /// <summary>
        /// From and Till are strings, so this contract neither parses nor checks any time format.
        /// </summary>
        [DataMember(Order = 2)]
        public string From { get; set; }

        [DataMember(Order = 3)]
        public string Till { get; set; }
    }

    [DataContract(Namespace = "")]
    public class GetWaitsByLpuResponse : AdapterERServiceResponse<List<Wait>>
    {
        public GetWaitsByLpuResponse()
        {
        }
    }

    /// <summary>
    /// A waiting entry returned in GetWaitsByLpuResponse lists. Its range and weekday fields mirror
    /// CreateWaitRequest, but it lives in the empty namespace and adds Id, Patient, Appointment and
    /// State.
    /// </summary>
    [DataContract(Namespace = "")]
    [Serializable]
    public class Wait
    {
        [DataMember(Order = 1)]
        public int Id { get; set; }

        [DataMember(Order = 2)]
        public PatientInfo Patient { get; set; }

        [DataMember(Order = 3)]
        public DateTime DateFrom { get; set; }

        [DataMember(Order = 4)]
        public DateTime DateTill { get; set; }

        [DataMember(Order = 5)]
        public DateTime TimeFrom { get; set; }

        [DataMember(Order = 6)]
        public DateTime TimeTill { get; set; }

        [DataMember(Order = 7)]
        public SpecializationInfo Specialization { get; set; }

        [DataMember(Order = 8)]
        public MedicalStaffInfo Staff { get; set; }

        [DataMember(Order = 9)]
        public List<Enums.Day> Weekdays { get; set; }

        [DataMember(Order = 10)]
        public AppointmentInfo Appointment { get; set; }

        [DataMember(Order = 11)]
        public Enums.WaitState State { get; set; }
    }

    /// <summary>
    /// Serialized under the name HomeStaff, as the list items of GetHomeMedicalStaffsResponse.
    /// </summary>
    [DataContract(Name = "HomeStaff", Namespace = "")]
    [Serializable]
    public class HomeMedicalStaffInfo
    {
        [DataMember(Order = 1)]
        public MedicalStaffInfo Staff { get; set; }

        [DataMember(Order = 2)]
        public AreaInfo Area { get; set; }

        /// <summary>
        /// The property is spelled Schedule but its type is Shedule. The element name follows the
        /// property, so it appears as Schedule.
        /// </summary>
        [DataMember(Order = 3)]
        public Shedule Schedule { get; set; }
    }

    [DataContract(Namespace = "")]
    [Serializable]
    public class Shedule
    {
        /// <summary>
        /// No Order is given, so this member would sort after any ordered ones and then
        /// alphabetically; as the only member, it simply appears as Day.
        /// </summary>
        [DataMember]
        public SheduleDay Day { get; set; }
    }
}
