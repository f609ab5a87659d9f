using System;
using System.Collections.Generic;

namespace BrinoFen
{
    /// <summary>
    /// Информация об расписании
    /// </summary>
    [Serializable]
    public class SchedulePlanInfo
    {
        /// <summary>
        /// Список интервалов ЛПУ
        /// </summary>
        public List<ScheduleIntervalInfo> IntervalList { get; set; }

        /// <summary>
        /// Список цепочек интервалов ЛПУ
        /// </summary>
        public List<ScheduleIntervalChainInfo> ChainList { get; set; }

        /// <summary>
        /// Both lists start empty and are never null, so callers can add without checks.
        /// </summary>
        public SchedulePlanInfo()
        {
            IntervalList = new List<ScheduleIntervalInfo>();
            ChainList = new List<ScheduleIntervalChainInfo>();
        }
    }
}
