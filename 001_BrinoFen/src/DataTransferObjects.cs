/*
 * Serializable data contracts for appointments, schedules, patient documents, diagnostics and
 * clinic groups, plus reflection helpers that turn enum members into display text and back.
 * Classes marked with DataContract serialize only their DataMember properties; Name fixes each
 * element's name and Order fixes the element sequence, so renaming or reordering C# properties
 * leaves the wire format unchanged. EnumExtensions.ToReadableString reads a member's Description
 * attribute and falls back to the member name. Enum<T> applies the same lookup to every member of
 * a type, or runs it in reverse to find a member from its text. DaySchedule is a plain in-memory
 * container that builds consecutive days one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace BrinoFen
{
    [Serializable]
    [DataContract(Namespace = "")]
    public class AppointmentInfo
    {
        /// <summary>
        /// Members start at 1, so default(AppointmentState), which is 0, matches no named member.
        /// Each Description holds the same text that GetStateString returns for that member.
        /// </summary>
        public enum AppointmentState
        {
            [Description("создан")]
            New = 1,
            [Description("отменён")]
            Canceled = 2,
            [Description("обслужен")]
            Serviced = 3,
            [Description("просрочен")]
            Expired = 4,
            [Description("активный, удалить нельзя")]
            NewButCannotRefused = 5,
            [Description("отменён регистратурой")]
            RegCanceled = 6,
            [Description("изменён")]
            Changed = 7
        }

        /// <summary>
        /// Order runs from 1 to 11 without gaps. CardNumber has no DataMember, so the serializer
        /// skips it.
        /// </summary>
        [DataMember(Name = "Id", Order = 1)]
        public string Id { get; set; }
        [DataMember(Name = "Staff", Order = 2)]
        public MedicalStaffInfo Staff { get; set; }
        [DataMember(Name = "Patient", Order = 3)]
        public PatientInfo Patient { get; set; }
        [DataMember(Name = "ScheduleInfo", Order = 4)]
        public ScheduleItemInfo ScheduleInfo { get; set; }
        [DataMember(Name = "State", Order = 5)]
        public AppointmentState State { get; set; }
        [DataMember(Name = "Number", Order = 6)]
        public string Number { get; set; }
        [DataMember(Name = "CreationDate", Order = 7)]
        public DateTime CreationDate { get; set; }
        [DataMember(Name = "ModifyDate", Order = 8)]
        public DateTime? ModifyDate { get; set; }
        [DataMember(Name = "Reason", Order = 9)]
        public string Reason { get; set; }
        [DataMember(Name = "Phone", Order = 10)]
        public string Phone { get; set; }
        [DataMember(Name = "Email", Order = 11)]
        public string Email { get; set; }
        public string CardNumber { get; set; }

        /// <summary>
        /// The mapping is a hard-coded switch rather than the Description lookup in EnumExtensions.
        /// Editing a Description without editing the matching case here makes the two disagree.
        /// </summary>
        public string GetStateString()
        {
            switch (State)
            {
                case AppointmentState.New:
                    return "создан";
                case AppointmentState.Canceled:
                    return "отменён";
                case AppointmentState.Serviced:
                    return "обслужен";
                case AppointmentState.Expired:
                    return "просрочен";
                case AppointmentState.NewButCannotRefused:
                    return "активный, удалить нельзя";
                case AppointmentState.RegCanceled:
                    return "отменён регистратурой";
                case AppointmentState.Changed:
                    return "изменён";
                default:
                    // This branch covers any value with no named member, including 0. All of them
                    // yield an empty string.
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Short form of an appointment that carries only identifiers and contact data instead of
    /// nested staff, patient and schedule objects.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class AppointmentShortInfo
    {
        [DataMember(Name = "Id", Order = 1)]
        public string Id { get; set; }
        [DataMember(Name = "ScheduleId", Order = 2)]
        public long ScheduleId { get; set; }
        [DataMember(Name = "ScheduleSlotNumber", Order = 3)]
        public int ScheduleSlotNumber { get; set; }
        [DataMember(Name = "PatientId", Order = 4)]
        public int PatientId { get; set; }
        [DataMember(Name = "PatientVersionId", Order = 5)]
        public int PatientVersionId { get; set; }
        /// <summary>
        /// The C# property is Mail, but it is serialized under the element name "EMail", so
        /// renaming the property leaves the contract unchanged.
        /// </summary>
        [DataMember(Name = "EMail", Order = 6)]
        public string Mail { get; set; }
        [DataMember(Name = "Phone", Order = 7)]
        public string Phone { get; set; }
        
        /// <summary>
        /// Location has no DataMember attribute, so it is not serialized and stays at its default
        /// after deserialization.
        /// </summary>
        public LocationType Location { get; set; }
    }

    [Serializable]
    [DataContract(Namespace = "")]
    public class AreaInfo
    {
        [DataMember(Name = "Name", Order = 1)]
        public string Name { get; set; }

        /// <summary>
        /// Returns Name unchanged, so an AreaInfo with no Name gives null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// AppointmentId is a long, while AppointmentShortInfo.Id is a string.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class CreateAppointmentResult
    {
        [DataMember(Name = "AppointmentId", Order = 1)]
        public long AppointmentId { get; set; }
        [DataMember(Name = "Result", Order = 2)]
        public string Result { get; set; }
        [DataMember(Name = "TransactionNumber", Order = 3)]
        public string TransactionNumber { get; set; }
    }

    /// <summary>
    /// Not a data contract. It only groups a day's ScheduleItemInfo entries for in-memory use.
    /// </summary>
    public class DaySchedule
    {
        public DateTime Day { get; set; }
        public int FreeItemsCount { get; set; }
        public bool CanSignIn { get; set; }
        public List<ScheduleItemInfo> Items { get; set; }

        /// <summary>
        /// Starts with CanSignIn true, an empty Items list and FreeItemsCount at 0. Callers fill
        /// Items and counts afterwards.
        /// </summary>
        public DaySchedule(DateTime day)
        {
            Day = day;
            CanSignIn = true;
            Items = new List<ScheduleItemInfo>();
        }

        /// <summary>
        /// Copies only the date, moved forward by one day. Items, FreeItemsCount and CanSignIn
        /// start again from the constructor defaults. AddDays handles month and year rollover, so
        /// 31 December gives 1 January.
        /// </summary>
        public DaySchedule GetNext()
        {
            return new DaySchedule(Day.AddDays(1));
        }

        /// <summary>
        /// Returns the latest CreateTime among Items, seeding the running maximum with the first
        /// item. If Items is empty, the indexer throws ArgumentOutOfRangeException. Example:
        /// CreateTimes 09:00, 11:30 and 10:15 give a seed of 09:00, which becomes 11:30 and stays
        /// there.
        /// </summary>
        public DateTime GetTimeCreate()
        {
            DateTime d_tmp = new DateTime();

            d_tmp = Items[0].CreateTime;

            foreach (ScheduleItemInfo _schedule in Items)
            {
                // A strict greater-than test keeps the earliest item when CreateTimes are equal,
                // but any of them yields the same value.
                if (_schedule.CreateTime > d_tmp) { d_tmp = _schedule.CreateTime; }
            }

            return d_tmp;
        }

    }

    /// <summary>
    /// Диагноз/анализ
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "", Name="Diagnostic")]
    public class Diagnostic
    {
        [DataMember(Name = "Id", Order = 1)]
        public long Id { get; set; }
        
        [DataMember(Name = "Name", Order = 2)]
        public string Name { get; set; }
        
        [DataMember(Name = "ExecutionDate", Order = 3)]
        public DateTime ExecutionDate { get; set; }   
        
        [DataMember(Name = "FormationDate", Order = 4)]
        public DateTime FormationDate { get; set; }     
       
        [DataMember(Name = "Place", Order = 5)]
        public string Place { get; set; }
        
        [DataMember(Name = "Specialization", Order = 6)]
        public string Specialization { get; set; }
    }

    /// <summary>
    /// Запрос историй болезни и анализов
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "", Name = "DiagnosticRequest")]
    public class DiagnosticRequest
    {
        /// <summary>
        /// DocumentNumber is a nullable int, so an absent number stays null instead of becoming 0.
        /// PolicyNumber is free text.
        /// </summary>
        [DataMember(Name = "DocumentNumber", Order = 1)]
        public int? DocumentNumber { get; set; }
        [DataMember(Name = "PolicyNumber", Order = 2)]
        public string PolicyNumber { get; set; }
        [DataMember(Name = "BirthDate", Order = 3)]
        public DateTime BirthDate { get; set; }
        [DataMember(Name = "LpuId", Order = 4)]
        public int LpuId { get; set; }
        /// <summary>
        /// DateFrom and DateTo are nullable, so either end of the range can be left unset.
        /// BirthDate cannot be unset.
        /// </summary>
        [DataMember(Name = "DateFrom", Order = 5)]
        public DateTime? DateFrom { get; set; }
        [DataMember(Name = "DateTo", Order = 6)]
        public DateTime? DateTo { get; set; }
    }

    [Serializable]
    [DataContract(Namespace = "")]
    public class DocumentInfo
    {
        /// <summary>
        /// The numeric values are not in declaration order (0, 20, 19, 14, 3), and Unknown is the
        /// default. XmlEnumAttribute controls only XmlSerializer output. The data contract
        /// serializer writes enum members by name unless EnumMember attributes say otherwise.
        /// </summary>
        [Serializable()]
        public enum DocumentType
        {
            [System.Xml.Serialization.XmlEnumAttribute("0")]
            Unknown = 0,

            [System.Xml.Serialization.XmlEnumAttribute("20")]
            Snils = 20,

            [System.Xml.Serialization.XmlEnumAttribute("19")]
            Oms = 19,

            [System.Xml.Serialization.XmlEnumAttribute("14")]
            Passport = 14,

            [System.Xml.Serialization.XmlEnumAttribute("3")]
            BirthDocument = 3,
        }

        [DataMember(Name = "Series", Order = 1)]
        public string Series { get; set; }
        [DataMember(Name = "Number", Order = 2)]
        public string Number { get; set; }
        /// <summary>
        /// With EmitDefaultValue set to false, a SeriesNumber of 0 is left out of the serialized
        /// output.
        /// </summary>
        [DataMember(Name = "SeriesNumber", Order = 3, EmitDefaultValue=false)]
        public int SeriesNumber { get; set; }
        [DataMember(Name = "DocType", Order = 4)]
        public DocumentType Type { get; set; }

        /// <summary>
        /// SeriesNumber and Series are joined with no separator, then a space and Number follow.
        /// Example: 0, "AB" and "123" give "0AB 123". The 0 is printed here even though
        /// serialization omits it.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}{1} {2}", SeriesNumber, Series, Number);
        }
    }

    public static class EnumExtensions
    {
        // Auto generate 'readable' string from enum. If 'Description' attribute exist the return
        // description attribute content else, return enum name string
        public static string ToReadableString(this Enum enumeration)
        {
            Type type = enumeration.GetType();
            System.Reflection.FieldInfo fi = type.GetField(enumeration.ToString());
            DescriptionAttribute descriptionAttribute = System.Attribute.GetCustomAttribute(fi,
                typeof(DescriptionAttribute)) as DescriptionAttribute;

            if (!ReferenceEquals(descriptionAttribute, null))
            {
                return descriptionAttribute.Description;
            }

            return enumeration.ToString();
        }
    }

    /// <summary>
    /// C# does not allow an Enum constraint here, so T is only required to be a struct. Each method
    /// repeats the IsEnum test at run time and throws InvalidOperationException for any other
    /// struct.
    /// </summary>
    public static class Enum<T> where T : struct // Method cannot defined with 'Enum as type constraint'
    {
        public static string[] ToReadableStrings()
        {   // Get specified enum type
            Type type = typeof(T);

            // If the type exists and it's an enum walks all value in the enum 
            // convert members to readable strings and add to members list
            if (!type.IsEnum)
            {
                throw new InvalidOperationException(
                    string.Format("Type\"{0}\" is not a enumeration",
                    type.Name));
            }

            // Enum.GetNames orders names by underlying value, not by declaration order. For
            // DocumentType that gives Unknown, BirthDocument, Passport, Oms, Snils.
            string[] enumStrings = Enum.GetNames(type);
            string[] readableStrings = new string[enumStrings.Length];

            for (int i = 0; i < enumStrings.Length; i++)
            {
                // Each name is parsed back into its value and passed through ToReadableString, so
                // the array holds the Description where one exists and the name otherwise, at the
                // same index as GetNames.
                readableStrings[i] = ((Enum)Enum.Parse(type, enumStrings[i])).ToReadableString();
            }

            return readableStrings;
        }  // ToReadableStrings

        // If exist description in enum return value else return 
        // return enum index by member name
        public static T GetValueFromDescription(string description)
        {
            Type type = typeof(T);

            if (!type.IsEnum)
            {
                throw new InvalidOperationException(
                    string.Format("Type\"{0}\" is not a enumeration",
                    type.Name));
            }

            // The first field that matches wins. A Description is compared ordinally and
            // case-insensitively, while a bare name needs an exact case match.
            foreach (System.Reflection.FieldInfo fi in type.GetFields())
            {
                DescriptionAttribute descriptionAttribute;
                descriptionAttribute = System.Attribute.GetCustomAttribute(fi,
                    typeof(DescriptionAttribute)) as DescriptionAttribute;

                // A member that has a Description can be found only by that text, never by its
                // name. For AppointmentState, "создан" returns New, but "New" matches nothing and
                // ends in the exception below.
                if (descriptionAttribute != null)
                {
                    if (descriptionAttribute.Description.Equals(description,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        return (T)fi.GetValue(null);
                    }
                }
                else
                {
                    if (fi.Name == description)
                    {
                        return (T)fi.GetValue(null);
                    }
                }
            }

            // Reached when no field matches, including for null or empty input, and reports
            // "description" as the parameter name.
            throw new ArgumentException("Not found.", "description");
        } // GetValueFromDescription
    } // Enum

    [Serializable]
    [DataContract(Namespace = "")]
    public class GetPatientByLoginDataResult
    {
        /// <summary>
        /// Pairs the found patient with the transaction number of the request that produced it.
        /// </summary>
        [DataMember(Name = "PatientInfo", Order = 1)]
        public PatientInfo PatientInfo { get; set; }
        [DataMember(Name = "TransactionNumber", Order = 2)]
        public string TransactionNumber { get; set; }
    }

    /// <summary>
    /// Для отчётов о работе поликлинник онлайн. Описание провайдера
    /// </summary>
    [Serializable()]
    public class DataProviderInfo
    {
        /// <summary>
        /// Marked only as Serializable with no DataContract, so it is not part of the data contract
        /// set above.
        /// </summary>
        public string Name { get; set; }
        public string Info { get; set; }
    }

    /// <summary>
    /// Данные по пациенту из базы ТФОМС
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class InsuredPatient
    {
        /// <summary>
        /// Имя пациента
        /// </summary>
        [DataMember(Name = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// Фамилия пациента
        /// </summary>
        [DataMember(Name = "Surname")]
        public string Surname { get; set; }

        /// <summary>
        /// Отчество пациента
        /// </summary>
        [DataMember(Name = "Patronymic")]
        public string Patronymic { get; set; }

        /// <summary>
        /// Фамилия, Имя, Отчество
        /// </summary>
        public string FullName { get { return string.Format("{0} {1} {2}", Surname, Name, Patronymic); } }

        /// <summary>
        /// Дата рождения пациента
        /// </summary>
        [DataMember(Name = "Birthday")]
        public DateTime Birthday { get; set; }

        /// <summary>
        /// Серия полиса ОМС
        /// </summary>
        [DataMember(Name = "PolicySeries")]
        public string PolicySeries { get; set; }

        /// <summary>
        /// Номер полиса ОМС
        /// </summary>
        [DataMember(Name = "PolicyNumber")]
        public string PolicyNumber { get; set; }

        /// <summary>
        /// Серия документа
        /// </summary>
        [DataMember(Name = "DocumentSeries")]
        public string DocumentSeries { get; set; }
        /// <summary>
        /// Номер документа
        /// </summary>
        [DataMember(Name = "DocumentNumber")]
        public string DocumentNumber { get; set; }

        /// <summary>
        /// ЕНП
        /// </summary>
        [DataMember(Name = "Enp")]
        public string Enp { get; set; }
        
        /// <summary>
        /// СНИЛС
        /// </summary>
        [DataMember(Name = "Snils")]
        public string Snils { get; set; }

        /// <summary>
        /// Адрес проживания
        /// </summary>
        [DataMember(Name = "Address")]
        public string Address { get; set; }

        /// <summary>
        /// Идентификатор ЛПУ прикрепления
        /// </summary>
        [DataMember(Name = "LpuId")]
        public int LpuId { get; set; }

        /// <summary>
        /// Участок
        /// </summary>
        [DataMember(Name = "ServiceArea")]
        public string ServiceArea { get; set; }
    }

    /// <summary>
    /// Контейнер для информации по ЛПУ и участкам
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class LpuAreasInfo
    {
        /// <summary>
        /// Идентификатор ЛПУ
        /// </summary>
        [DataMember(Name = "LpuId", Order = 1)]
        public int LpuId { get; set; }

        /// <summary>
        /// Наименование ЛПУ
        /// </summary>
        [DataMember(Name = "LpuName", Order = 2)]
        public string LpuName { get; set; }

        /// <summary>
        /// Код ЛПУ
        /// </summary>
        [DataMember(Name = "LpuCode", Order = 3)]
        public int LpuCode { get; set; }

        /// <summary>
        /// Адрес ЛПУ
        /// </summary>
        [DataMember(Name = "LpuAddress", Order = 4)]
        public string LpuAddress { get; set; }

        /// <summary>
        /// Список специальностей выдающих талоны и соотв. участки
        /// </summary>
        [DataMember(Name = "ProfileAreas", Order = 5)]
        public List<LpuProfileAreas> ProfileAreas { get; set; }
    }

    /// <summary>
    /// Контейнер для описания специальности и относящихся к ней участков
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class LpuProfileAreas
    {
        /// <summary>
        /// Название специальности
        /// </summary>
        [DataMember(Name = "Profile", Order = 1)]
        public string Profile { get; set; }

        /// <summary>
        /// Возможные участки
        /// </summary>
        [DataMember(Name = "Areas", Order = 2)]
        public List<string> Areas { get; set; }
    }

    /// <summary>
    /// Группа ЛПУ из конфига
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "", Name = "LpuGroup")]
    public sealed class LpuGroup
    {
        /// <summary>
        /// ParsingOrder and DisplayOrder are separate integers, so groups can be processed in one
        /// order and shown in another. Nothing here requires either value to be unique.
        /// </summary>
        [DataMember(Name = "ParsingOrder", Order = 1)]
        public int ParsingOrder { get; set; }

        [DataMember(Name = "DisplayOrder", Order = 2)]
        public int DisplayOrder { get; set; }

        [DataMember(Name = "GroupName", Order = 3)]
        public string GroupName { get; set; }
    }
}
