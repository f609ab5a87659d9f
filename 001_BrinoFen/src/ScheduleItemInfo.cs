using System;
using System.Runtime.Serialization;

namespace BrinoFen
{
    /// <summary>
    /// Информация об одном слоте
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class ScheduleItemInfo
    {
        /// <summary>
        /// Идентификатор блока расписания
        /// </summary>
        [DataMember(Name = "Id", Order = 1)]
        public string Id { get; set; }

        /// <summary>
        /// Номер слота в блоке расписания
        /// </summary>
        [DataMember(Name = "SlotNumber", Order = 2, EmitDefaultValue = false)]
        public int SlotNumber { get; set; }

        /// <summary>
        /// Время, начиная с которого данный слот является занятым
        /// </summary>
        [DataMember(Name = "BeginTime", Order = 3)]
        public DateTime BeginTime { get; set; }

        /// <summary>
        /// Время, до которого данный слот считается занятым (BeginTime+Length), и слот становится незанятым (доступным)
        /// </summary>
        [DataMember(Name = "EndTime", Order = 4)]
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Дата создания слота
        /// </summary>
        [DataMember(Name = "CreateTime", Order = 3, EmitDefaultValue = false)]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Номер кабинета врача
        /// </summary>
        [DataMember(Name = "RoomNumber", Order = 5)]
        public string RoomNumber { get; set; }

        /// <summary>
        /// Платно/бесплатно
        /// </summary>
        [DataMember(Name = "IsPaid", Order = 11)]
        public int IsPaid { get; set; }

        /// <summary> Описывает врача, в данном окне расписания </summary>
        [DataMember(Name = "Staff", Order = 6)]
        public MedicalStaffInfo Staff { get; set; }

        /// <summary> Назначения </summary>
        [DataMember(Name = "AssignedAppointment", Order = 10, EmitDefaultValue = false)]
        public AppointmentShortInfo AssignedAppointment { get; set; }

        /// <summary> Амбулаторный ли слот </summary>
        [DataMember(Name = "IsAmbulanceVisit", Order = 7)]
        public bool IsAmbulanceVisit { get; set; }

        /// <summary>
        /// Order 8 sits between IsAmbulanceVisit (7) and CanSignIn (9); CreateTime shares Order 3
        /// with BeginTime and is emitted by name order after it.
        /// </summary>
        [DataMember(Name = "ScheduleItemSpecializationId", Order = 8)]
        public int ScheduleItemSpecializationId { get; set; }

        /// <summary> Можно ли записаться на слот </summary>
        [DataMember(Name = "CanSignIn", Order = 9)]
        public bool CanSignIn { get; set; }

        /// <summary> Возрастная категория слота </summary>
        [DataMember(Name = "Age", Order = 12)]
        public ScheduleAge Age { get; set; }

        /// <summary> Когда записались на прием </summary>
        [DataMember(Name = "RegisteredAt", Order = 13)]
        public DateTime RegisteredAt { get; set; }

        /// <summary> Состояние слота </summary>
        [DataMember(Name = "AvailabilityStatus", Order = 14)]
        public AvailabilityStatus AvailabilityStatus { get; set; }

        /// <summary> Статус бирки </summary>
        [IgnoreDataMember]
        public ScheduleStatus Status { get; set; }

        /// <summary>
        /// Joins block Id and slot number with '%', e.g. Id "A1" and slot 3 give "A1%3". A '%'
        /// inside Id makes the result ambiguous to split.
        /// </summary>
        public string FakeDxId
        {
            get
            {
                return string.Format("{0}%{1}", Id, SlotNumber);
            }
        }

        public override string ToString()
        {
            // Example output: "A1/3: 05.02 09:00-09:15 free". The slot is free when no appointment
            // is attached.
            return string.Format("{0}/{1}: {2:dd.MM HH:mm}-{3:HH:mm} {4}", Id, SlotNumber, BeginTime, EndTime, AssignedAppointment == null ? "free" : "assigned");
        }
    }
}
