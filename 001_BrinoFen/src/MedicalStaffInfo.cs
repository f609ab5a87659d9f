using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;

namespace BrinoFen
{
    /// <summary>
    /// Содержит информацию о работающем специалисте
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class MedicalStaffInfo
    {
        /// <summary>
        /// Типы доступных для записи талонов
        /// </summary>
        public enum TalonTypes
        {
            /// <summary>
            /// Не определено
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// нет талонов
            /// </summary>
            NoTalon = 1,

            /// <summary>
            /// талоны в регистратуре
            /// </summary>
            RegistryTalon = 2,

            /// <summary>
            /// интернет-талоны
            /// </summary>
            InternetTalon = 3,

            /// <summary>
            /// The value is 5, not 4; code or stored data that compares numeric talon types depends
            /// on this gap.
            /// </summary>
            All = 5
        }

        /// <summary>
        /// Тип талонов по платности
        /// </summary>
        [Flags]
        public enum TalonPaidTypes
        {
            /// <summary>
            /// Не определено
            /// </summary>
            None = 0,

            /// <summary>
            /// бесплатные
            /// </summary>
            Free = 1,

            /// <summary>
            /// платные
            /// </summary>
            Paid = 2,
        }

        /// <summary>
        /// Доступные состояния ресурса для записи
        /// </summary>
        public enum AdditionalStates
        {
            /// <summary>
            /// Нормально
            /// </summary>
            Normal,

            /// <summary>
            /// В отпуске или командировке
            /// </summary>
            Vacation,

            /// <summary>
            /// Больничный
            /// </summary>
            Sick,

            /// <summary>
            /// Вызван к больному
            /// </summary>
            CalledToPatient
        }

        /// <summary> Уникальный код ресурса </summary>
        [DataMember(Name = "Id", Order = 1)]
        public int Id { get; set; }

        /// <summary> Идентификатор в ИСЗЛ </summary>
        [DataMember(Name = "Code", Order = 2)]
        public string Code { get; set; }

        /// <summary> Личные данные ресурса </summary>
        [DataMember(Name = "FirstName", Order = 3, EmitDefaultValue = false)]
        public string FirstName { get; set; }

        [DataMember(Name = "MiddleName", Order = 4, EmitDefaultValue = false)]
        public string MiddleName { get; set; }

        [DataMember(Name = "LastName", Order = 5, EmitDefaultValue = false)]
        public string LastName { get; set; }

        /// <summary> Участок </summary>
        [DataMember(Name = "Category", EmitDefaultValue = false)]
        public string Category { get; set; }

        /// <summary>
        /// Null parts become empty strings, so missing names leave extra spaces, e.g. "Ivanov Ivan
        /// " when MiddleName is null.
        /// </summary>
        public string FullName { get { return string.Format("{0} {1} {2}", LastName, FirstName, MiddleName); } }

        public string ShortName
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(LastName);
                if (!string.IsNullOrEmpty(FirstName))
                {
                    builder.Append(" ");
                    // Initials are shown only when FirstName is present; a middle initial without
                    // a first name is never shown. Example: Ivanov, Ivan, Petrovich gives "Ivanov
                    // I.P.".
                    builder.Append(FirstName[0]);
                    builder.Append(".");
                    if (!string.IsNullOrEmpty(MiddleName))
                    {
                        builder.Append(MiddleName[0]);
                        builder.Append(".");
                    }
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Takes the first specialization as the default; when the list is null or empty it returns
        /// an empty string, not null.
        /// </summary>
        public string DefaultSpecialization { get { return SpecializationList != null && SpecializationList.Count > 0 ? SpecializationList[0].Value : string.Empty; } }

        /// <summary>
        /// Lpu has Order 6 and this list Order 7, so in the serialized output Lpu comes before
        /// SpecializationList even though it is declared later.
        /// </summary>
        [DataMember(Name = "SpecializationList", Order = 7)]
        public List<SpecializationInfo> SpecializationList { get; set; }

        /// <summary> ЛПУ, к которому прикреплен доктор </summary>
        [DataMember(Name = "Lpu", Order = 6)]
        public LpuInfo Lpu { get; set; }

        /// <summary> Доступные для записи типы талонов </summary>
        [DataMember(Name = "TalonType", Order = 8)]
        public TalonTypes TalonType { get; set; }

        [IgnoreDataMember]
        public List<LpuUnitInfo> LpuUnitList { get; set; }

        /// <summary> Участок </summary>
        public AreaInfo Area
        {
            // Area is a view over Areas: reading returns the first entry only, and writing appends
            // rather than replaces.
            get { return (Areas != null && Areas.Count > 0) ? Areas[0] : null; }
            set
            {
                // Assigning null is ignored and leaves Areas unchanged.
                if (value == null) return;
                if (Areas == null) Areas = new List<AreaInfo>();
                Areas.Add(value);
            }
        }

        /// <summary> Прикладной список обълатей </summary>
        [DataMember(Name = "Areas", Order = 9)]
        public List<AreaInfo> Areas { get; set; }

        /// <summary> Расписание выбранного доктора </summary>
        [IgnoreDataMember]
        public List<ScheduleItemInfo> Schedules { get; set; }

        /// <summary> Дополнительная информация о доступной для записи бирке </summary>
        [IgnoreDataMember]
        public AdditionalStates AdditionalState { get; set; }

        /// <summary> Возрастная категория </summary>
        [DataMember(Name = "ScheduleAge", Order = 10)]
        public ScheduleAge ScheduleAge { get; set; }

        /// <summary> Тип платности талона </summary>
        [DataMember(Name = "PaidType", Order = 11)]
        public TalonPaidTypes PaidType { get; set; }

        /// <summary>
        /// Примечание врача
        /// </summary>
        [DataMember(Name = "Comment", Order = 12, EmitDefaultValue = false)]
        public string Comment { get; set; }
    }
}
