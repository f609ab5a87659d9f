using System;
using System.Collections.Generic;

namespace BrinoFen
{
    /// <summary>
    /// Информация об расписании ЛПУ
    /// </summary>
    [Serializable]
    public class LpuScheduleInfo
    {
        /// <summary>
        /// Специализация
        /// </summary>
        public List<SpecializationInfo> SpecializationList { get; set; }

        /// <summary>
        /// Список докторов
        /// </summary>
        public List<MedicalStaffInfo> MedicalStaffList { get; set; }

        /// <summary>
        /// Список свободных мест для записи
        /// </summary>
        public List<ScheduleItemInfo> ScheduleItemList { get; set; }

        /// <summary>
        /// Заранее зарегестрированные пиациенты на время
        /// </summary>
        public List<PatientInfo> PatientList { get; set; }
    }
}
