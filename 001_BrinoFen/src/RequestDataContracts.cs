using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;

namespace BrinoFen
{
    #region Data contracts

     /// <summary>
     /// Вызов врача на дом
     /// </summary>
    [Serializable]
    [DataContract(Namespace = "", Name="HomeCall")]
    public class HomeCallInfo
    {
        /// <summary>
        ///  Данные врача
        /// </summary>
        [DataMember]
        public MedicalStaffInfo Staff { get; set; }
        /// <summary>
        ///  Дата
        /// </summary>
         [DataMember]
        public DateTime Date { get; set; }
        /// <summary>
        ///  Данные пациента
        /// </summary>
         [DataMember]
        public PatientInfo Patient { get; set; }
        /// <summary>
        ///  Телефон
        /// </summary>
         [DataMember]
        public string Phone { get; set; }
        /// <summary>
        ///  Доп. данные (город, адрес, причина)
        /// </summary>
         [DataMember]
        public HomeCallAdditions Additions { get; set; }
        /// <summary>
        ///  Статус вызова
        /// </summary>
         [DataMember]
        public Enums.StatusHomeCall Status { get; set; }
    }

    /// <summary>
    ///  Доп. данные для вызова врача (авто-коллцентр)
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://vendor.example/er/integration/mis")] 
    public class HomeCallAdditions
    {
        /// <summary>
        ///  Город
        /// </summary>
        [DataMember(Order = 1)]
        public string City { get; set; }

        /// <summary>
        ///  Адрес
        /// </summary>
        [DataMember(Order = 2)]
        public string Address { get; set; }

        /// <summary>
        ///  Доп. информация по адресу
        /// </summary>
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public string AddressDetails { get; set; }

        /// <summary>
        ///  Тип вызова (0 - Вызов врача, 1 - Дежурный врач)
        /// </summary>
        [DataMember(Order = 4)]
        public Enums.HomeCallType Type { get; set; }

        /// <summary>
        ///  Причина вызова
        /// </summary>
        [DataMember(Order = 5, EmitDefaultValue = false)]
        public string Reason { get; set; }

        /// <summary>
        /// Преобразовать вызов в строку для вызова 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Null parts come out as empty text, and Type is not included. AddressDetails runs
            // straight into the label with no space. Address "A", City "C", AddressDetails "D" and
            // Reason "R" give "A C DПричина: R". With AddressDetails null the result is "A C
            // Причина: R".
            return Address + " " + City + " " + AddressDetails + "Причина: " + Reason;
        }
    }

    /// <summary>
    /// Идентификатор
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class Identificate
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public string Id { get; set; } 
    }

    /// <summary>
    /// Состояние направления
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class ReferralStateType
    {
        /// <summary>
        /// Код
        /// </summary>
        [DataMember(Order = 1)]
        public Enums.CodeState Code { get; set; }

        /// <summary>
        /// Причина отмены
        /// </summary>
        [DataMember(Order = 2)]
        public string Cause { get; set; }
    }

    /// <summary>
    /// Результат
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class ResultType
    {
        /// <summary>
        /// Результат
        /// </summary>
        [DataMember(Order = 1)]
        public bool Result { get; set; } 

        /// <summary>
        /// Причина
        /// </summary>
        [DataMember(Order = 2, EmitDefaultValue=false)]
        public string Reason { get; set; } 
    }

    /// <summary>
    /// День расписания врача
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class SheduleDay
    {
        /// <summary>
        /// Дата
        /// </summary>
        [DataMember(Order = 1)]
        public DateTime Date { get; set; }

        /// <summary>
        /// Дата последней редакции
        /// </summary>
        [DataMember(Order = 2)]
        public DateTime RegisteredAt { get; set; }

        /// <summary>
        /// Список интервалов
        /// </summary>
        [DataMember(Order = 3)]
        public List<Interval> Intervals { get; set; }


        /// <summary>
        /// Состояние ("Success"- успешно, "Error" - ошибка)
        /// </summary>
        [DataMember(Order = 4)]
        public string State { get; set; }

    }

    /// <summary>
    /// Интервал приёма
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class Interval
    {
        /// <summary>
        /// Начало интервала (Формат: 09:45)
        /// </summary>
        [DataMember(Order = 1)]
        public string From { get; set; }

        /// <summary>
        /// Конец интервала (Формат: 19:45)
        /// </summary>
        [DataMember(Order = 2)]
        public string Till { get; set; }
    }

    /// <summary>
    /// ЛПУ
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "", Name = "Lpu")]
    public class Lpu
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember(Name = "Id", Order = 1)]      
        public int Id { get; set; }

        /// <summary>
        /// Код ОМС
        /// </summary>
        [DataMember(Name = "Code", Order = 2)]
        public int Code { get; set; }

        /// <summary>
        /// Полное название
        /// </summary>
        [DataMember(Name = "FullName", Order = 3)]
        public string FullName { get; set; }

        /// <summary>
        /// Краткое название
        /// </summary>
        [DataMember(Name = "ShortName", Order = 4, EmitDefaultValue = false)]
        public string ShortName { get; set; }


        /// <summary>
        /// Тип ЛПУ
        /// </summary>
        [DataMember(Name = "Kind", Order = 9, EmitDefaultValue = false)]
        public LpuInfo.LpuKind Kind { get; set; }
    }

    /// <summary>
    /// Запрос на принятие телеконсультации
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://vendor.example/er/integration/mis")] 
    public class AcceptTeleconRequestRequest
    {
        /// <summary>
        /// ID консультации
        /// </summary>
        [DataMember]
        public int Id { get; set; }   
    }

    /// <summary>
    /// Запрос на активацию ожидания
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://vendor.example/er/integration/mis")] 
    public class ActivateWaitRequest
    {
        /// <summary>
        /// ID направления
        /// </summary>
        [DataMember(Order = 1)]
        public int Id { get; set; }

        /// <summary>
        /// ID назначения
        /// </summary>
        [DataMember(Order = 2)]
        public long AppontmentId { get; set; }     
    }

    /// <summary>
    /// Запрос для создания вызова врача на дом
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://vendor.example/er/integration/mis")]
    public class CreateHomeCallRequest
    {
        /// <summary>
        /// ID ЛПУ
        /// </summary>
        [DataMember(Order = 1)]
        public int LpuId { get; set; }

        /// <summary>
        /// ID врача
        /// </summary>
        [DataMember(Order = 2)]
        public string StaffId { get; set; }

        /// <summary>
        /// Дата вызова
        /// </summary>
        [DataMember(Order = 3)]
        public DateTime Date { get; set; }

        /// <summary>
        /// Номер полиса
        /// </summary>
        [DataMember(Order = 4)]
        public string PatientPolicyNumber { get; set; }

        /// <summary>
        /// Номер документа
        /// </summary>
        [DataMember(Order = 5)]
        public string PatientDocumentNumber { get; set; }

        /// <summary>
        /// Дата рождения
        /// </summary>
        [DataMember(Order = 6)]
        public DateTime PatientBirthday { get; set; }

        /// <summary>
        /// Доп. данные (город, адрес, причина)
        /// </summary>
        [DataMember(Order = 7)]
        public HomeCallAdditions Additions { get; set; }
    }

    /// <summary>
    /// Запрос для создания направления
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://vendor.example/er/integration/mis")]
    public class CreateReferralRequest
    {
        /// <summary>
        /// ID ЛПУ
        /// </summary>
        [DataMember(Order = 1)]
        public int LpuId { get; set; }

        /// <summary>
        /// ID врача
        /// </summary>
        [DataMember(Order = 2)]
        public int StaffId { get; set; }

        /// <summary>
        /// ID целевого ЛПУ
        /// </summary>
        [DataMember(Order = 3)]
        public int TargetLpuId { get; set; }
        
        /// <summary>
        /// Тип
        /// </summary>
        [DataMember(Order = 4)]
        public Enums.ReferralType Type { get; set; }

        /// <summary>
        /// ID специализации
        /// </summary>
        [DataMember(Order = 5)]
        public int TargetSpecializationId { get; set; }

        /// <summary>
        /// Номер полиса
        /// </summary>
        [DataMember(Order = 6)]
        public string PatientPolicyNumber { get; set; }

        /// <summary>
        /// Номер документа
        /// </summary>
        [DataMember(Order = 7)]
        public string PatientDocumentNumber { get; set; }

        /// <summary>
        /// Дата рождения
        /// </summary>
        [DataMember(Order = 8)]
        public DateTime PatientBirthday { get; set; }

        /// <summary>
        /// МКБ
        /// </summary>
        [DataMember(Order = 9)]
        public string MKB { get; set; }

        /// <summary>
        /// Причина
        /// </summary>
        [DataMember(Order = 10)]
        public string Reason { get; set; }

        /// <summary>
        /// Номер медкарты
        /// </summary>
        [DataMember(Order = 11)]
        public string SourceLpuCardNumber { get; set; }

        /// <summary>
        /// ID социального статуса
        /// </summary>
        [DataMember(Order = 12)]
        public int SocialStatusId { get; set; }

        /// <summary>
        /// ID льготы
        /// </summary>
        [DataMember(Order = 13)]
        public int BenefitId { get; set; }
       
    }

    #endregion
}
