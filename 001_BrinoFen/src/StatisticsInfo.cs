using System;

namespace BrinoFen
{
    /// <summary>
    /// Статистика
    /// </summary>
    [Serializable]
    public class StatisticsInfo
    {
        /// <summary>
        /// ЛПУ
        /// </summary>
        public LpuInfo Lpu { get; set; }

        /// <summary>
        /// Специализация
        /// </summary>
        public SpecializationInfo Specialization { get; set; }

        /// <summary>
        /// Количество врачей
        /// </summary>
        public int DoctorsCount { get; set; }

        /// <summary>
        /// Доступно
        /// </summary>
        public int Available { get; set; }

        /// <summary>
        /// Записано
        /// </summary>
        public int Reserved { get; set; }

        /// <summary>
        /// Саморегистрация
        /// </summary>
        public int ReservedBySite { get; set; }

        /// <summary>
        /// Колл-центр
        /// </summary>
        public int ReservedByCallCenter { get; set; }

        /// <summary>
        /// Регистратура
        /// </summary>
        public int ReservedByRegistry { get; set; }

        /// <summary>
        /// Не востребовано
        /// </summary>
        public int Unclaimed { get; set; }

        /// <summary>
        /// Саморегистрация
        /// </summary>
        public int UnclaimedBySite { get; set; }

        /// <summary>
        /// Не явился
        /// </summary>
        public int NonArrivalPatient { get; set; }

        /// <summary>
        /// Саморегистрация
        /// </summary>
        public int NonArrivalPatientBySite { get; set; }

        /// <summary>
        /// Колл-центр
        /// </summary>
        public int NonArrivalPatientByCallCenter { get; set; }

        /// <summary>
        /// Регистратура
        /// </summary>
        public int NonArrivalPatientByRegistry { get; set; }

    }
}
