using System;
using System.Collections.Generic;
using System.Linq;

namespace BrinoFen
{
    /// <summary>
    /// Информация об цепочке интервалов
    /// </summary>
    [Serializable]
    public class ScheduleIntervalChainInfo
    {
        /// <summary> ИД цепочки </summary>
        public int Id { get; set; }

        /// <summary>
        /// Тип цикла
        /// </summary>
        public RepeatType RepeateType { get; set; }

        /// <summary>
        /// Тип окончания цикла
        /// </summary>
        public RepeatLimitType RepeatLimit { get; set; }

        /// <summary>
        /// Дата начала цепочки
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Длина цепочки
        /// </summary>
        public int IntervalLength { get; set; }

        /// <summary>
        /// Длина бирки
        /// </summary>
        public int SlotLenght { get; set; }

        /// <summary>
        /// Исключенные дни недели
        /// </summary>
        public List<DayOfWeek> ExcludedDaysOfWeek { get; set; }

        /// <summary>
        /// Цикл продолжать через указанное количество недель
        /// </summary>
        public int? RepeatEachWeeksNumber { get; set; }

        /// <summary>
        /// Цепочка повторяется указанное количество раз
        /// </summary>
        public int? RepeatLimitTimes { get; set; }

        /// <summary>
        /// Цепочка повторяется по указанную дату
        /// </summary>
        public DateTime? RepeatLimitDate { get; set; }

        /// <summary> Специализация </summary>
        public SpecializationInfo Specialization { get; set; }

        /// <summary>
        /// Является ли данный интервал амбулаторным
        /// </summary>
        public bool IsAmbulanceVisit { get; set; }

        /// <summary>
        /// День недели доступен?
        /// </summary>
        /// <param name="dayOfWeek"></param>
        /// <returns></returns>
        public bool IsDayOfWeekAvailable(DayOfWeek dayOfWeek)
        {
            // Throws if ExcludedDaysOfWeek is null; callers must set the list, and an empty list
            // makes every day available.
            return !ExcludedDaysOfWeek.Any(day => dayOfWeek == day);
        }
    }
}
