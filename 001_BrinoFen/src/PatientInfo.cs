using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace BrinoFen
{
    /// <summary>
    /// Содержит информацию о пациенте
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class PatientInfo
    {
        /// <summary>
        /// Ban state of a patient profile, carried in Status.Code.
        /// </summary>
        public enum StateBan
        {
            /// <summary>
            /// Пациент не заблокирован
            /// </summary>
            Normal,

            /// <summary>
            /// Пациент заблокирован на запись
            /// </summary>
            RecordBan,

            /// <summary>
            /// Пациент заблокирован со статусом "Карта не подтверждена"
            /// </summary>
            NotConfirmedCard,
        }

        /// <summary>
        /// Excluded from serialization; it marks the not-found and anonymous sentinel objects built
        /// by the factory methods below.
        /// </summary>
        public enum PatientState
        {
            /// <summary>
            /// Пациент является обычным пациентом стационара
            /// </summary>
            Normal,

            /// <summary>
            /// Пациент является анонимным
            /// </summary>
            Anonimous,

            /// <summary>
            /// Пациент не найден
            /// </summary>
            NotFound,

            /// <summary>
            /// Не хватает данных для поиск пациента
            /// </summary>
            MoreDataNeed,
        }

        /// <summary>
        /// ShortInfo для пациента карты, в поликлинике которой мы находимся
        /// </summary>
        [DataMember(Name = "Id", Order = 1)]
        public string Id { get; set; }

        /// <summary>
        /// Имя вводится
        /// </summary>
        [DataMember(Name = "FirstName", Order = 3)]
        public string FirstName { get; set; }

        [DataMember(Name = "LastName", Order = 4)]
        public string LastName { get; set; }

        [DataMember(Name = "MiddleName", Order = 5, EmitDefaultValue = false)]
        public string MiddleName { get; set; }

        /// <summary>
        /// Like the staff name, null parts leave extra spaces in the result.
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
        /// Дата рождения вводится
        /// </summary>
        [DataMember(Name = "BirthDate", Order = 6)]
        public DateTime BirthDate { get; set; }

        [DataMember(Name = "Policy", Order = 7)]
        public PolicyInfo Policy { get; set; }

        [DataMember(Name = "Document", Order = 8)]
        public DocumentInfo Document { get; set; }

        [IgnoreDataMember]
        public PatientState State { get; set; }

        /// <summary>
        /// ЛПУ, в котором пациент может записаться
        /// </summary>
        [DataMember(Name = "Lpu", Order = 10, EmitDefaultValue = false)]
        public LpuInfo Lpu { get; set; }

        [DataMember(Name = "Area", Order = 11)]
        public AreaInfo Area { get; set; }

        /// <summary>
        /// Всевозможные ЛПУ, в которых можно получить помощь
        /// </summary>
        [DataMember(Name = "LpuListAvailable", Order = 12, EmitDefaultValue = false)]
        [XmlArrayItem("Lpu")]
        public List<Lpu> LpuListAvailable { get; set; }

        [DataMember(Name = "Status", Order = 13, EmitDefaultValue = false)]
        public Status Status { get; set; }

        /// <summary>
        /// Пол пациента
        /// </summary>
        [DataMember(Name = "Sex", Order = 14, EmitDefaultValue = false)]
        public Sex Sex { get; set; }

        /// <summary>
        /// Найден дубликат пациента
        /// </summary>
        public bool IsDuplicated { get; set; }

        /// <summary>
        /// Недостаточно данных, для идентификации пользователя
        /// </summary>
        public bool IsNeedMoreData { get; set; }

        public override string ToString()
        {
            // Fixed day.month.year format; an unset BirthDate prints as 01.01.0001.
            return string.Format("ФИО: {0}, дата рождения {1}", FullName , BirthDate.ToString("dd.MM.yyyy"));
        }

        /// <summary>
        /// Получиь объект-признак ненайденного пациента
        /// </summary>
        public static PatientInfo GetNotFoundPatient()
        {
            // Sentinel with only State set; test it with IsNotFound, not by comparing to null.
            return new PatientInfo {State = PatientState.NotFound};
        }

        /// <summary>
        /// Является ли пациент ненайденным
        /// </summary>
        public bool IsNotFound()
        {
            return State == PatientState.NotFound;
        }

        /// <summary>
        /// Получить объект-признак анонимного пациента
        /// </summary>
        public static PatientInfo GetAnonimousPatient()
        {
            // LastName is filled so that FullName and ShortName return readable text for the
            // anonymous sentinel.
            return new PatientInfo {State = PatientState.Anonimous, LastName = "Anonimous"};
        }

        /// <summary>
        /// Является ли пациент анонимным
        /// </summary>
        public bool IsAnonimous()
        {
            return State == PatientState.Anonimous;
        }

    }

    [Serializable]
    [DataContract(Namespace = "", Name = "Status")]
    public class Status
    {
        /// <summary>
        /// Fallback text for a ban when no specific Description is given.
        /// </summary>
        public const string DefaultDescription = @"К сожалению, ваш профиль был заблокирован, за подробностями обращайтесь в ЛПУ или администрацию сайта";

        [DataMember(Name = "Code", Order = 1)]
        public PatientInfo.StateBan Code { get; set; }

        [DataMember(Name = "Description", Order = 2)]
        public string Description { get; set; }
    }
}
