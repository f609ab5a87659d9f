using System;

namespace BrinoFen
{
    /// <summary>
    /// Информация об интервале
    /// </summary>
    [Serializable]
    public class ScheduleIntervalInfo
    {
        /// <summary> ИД интервала </summary>
        public int Id { get; set; }

        /// <summary> Дата начала интервала </summary>
        public DateTime IntervalStartDate { get; set; }

        /// <summary> Дата окончания интервала </summary>
        public DateTime IntervalFinishDate { get { return IntervalStartDate.AddMinutes(IntervalLength); } }

        /// <summary> Длина интервала </summary>
        public int IntervalLength { get; set; }

        /// <summary> Длина слота </summary>
        public int SlotLength { get; set; }

        /// <summary> ИД цепочки интервалов </summary>
        public int? ChainId { get; set; }

        /// <summary>Специализация</summary>
        public SpecializationInfo Specialization { get; set; }

        /// <summary>
        /// Является ли данный интервал амбулаторным
        /// </summary>
        public bool IsAmbulanceVisit { get; set; }
    }
}
