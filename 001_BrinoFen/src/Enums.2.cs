/*
 * Defines the enumerations shared across the program, covering locations, log events, payment,
 * sex, repetition, schedules, query status, territories and trouble tickets. Several members carry
 * Description attributes with Russian display text, which reflection over DescriptionAttribute can
 * read. Most enums give explicit values, so their stored or transmitted numbers keep their meaning
 * even if members are reordered.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace BrinoFen
{
    /// <summary>
    /// Values are explicit and have gaps, so only the listed numbers have names; casting another
    /// integer such as 7 still yields a LocationType, just one that matches no member.
    /// </summary>
    public enum LocationType
    {
        Unknown = 0,
        CallCenter = 6,
        Site = 15,
        Kiosk = 16,
        FRegistry = 18,
        Mobile = 23,
        Back = 24,
        IntegrationService = 25,
        RalmeviaOutput = 26
    }

    public enum LogEventType
    {
        [Description(@"Авторизация")]
        Authorization = 0, 
        [Description(@"Бронирование талона")]
        TalonReservation = 1,
        [Description(@"Отмена талона")]
        TalonCancellation = 2,
        [Description(@"Получение сообщения из ФЭР")]
        FerTalonReceiving = 3
    }

    public enum PaidStatus
    {
        IsFree = 0,
        IsPaid = 1,
        Unknown = 2
    }

    /// <summary>
    /// With DataContract and EnumMember, data-contract serialization writes each member's Value
    /// string rather than its number, and a value without an EnumMember cannot be serialized.
    /// Unknown = 0 is what an uninitialized field holds.
    /// </summary>
    [DataContract(Name = "Sex")]
    [Serializable]
    public enum Sex
    {
        [EnumMember (Value = "Unknown")] Unknown = 0,
        [EnumMember(Value = "Male")] Male = 1, //!< Мужской
        [EnumMember(Value = "Female")] Female = 2    //!< Женский
    }


    public enum RepeatLimitType
    {
        LimitedByDate = 1,
        LimitedByRepeatTimes = 2,
        NoLimit = 3
    }

    public enum RepeatType
    {
        Never = 1,
        EveryDay = 2,
        EveryWeek = 3
    }

    /// <summary>
    /// Marked Flags so Adult and Children combine: Adult | Children is 0x03, meaning both. Because
    /// None is 0, HasFlag(None) is true for every value.
    /// </summary>
    [Flags]
    public enum ScheduleAge
    {
        [Description("Неизвестно")]
        None = 0x00,
        [Description("Прием взрослый")]
        Adult = 0x01,
        [Description("Прием детский")]
        Children = 0x02
    }

    /// <summary>
    /// Not Flags: the values run one after another from 0x00 to 0x12, so combining them is
    /// meaningless; Free | Busy gives 0x03, which is Vacation. Busy, Reserv and AlwaysFreely carry
    /// Obsolete, so code that uses them draws a warning, but their numbers stay taken.
    /// </summary>
    public enum ScheduleStatus
    {
        [Description("Неизвестно")]
        None = 0x00,
        [Description("Свободно")]
        Free = 0x01,
        [Description("Занято"), System.Obsolete("Считается устаревшим")]
        Busy = 0x02,
        [Description("Отпуск")]
        Vacation = 0x03,
        [Description("Учеба")]
        Learning = 0x04,
        [Description("Больничный")]
        Hospital = 0x05,
        [Description("Резерв. мо."), System.Obsolete("Считается устаревшим")]
        Reserv = 0x06,
        [Description("Медосмотр")]
        MedicalExamination = 0x07,
        [Description("Бронь")]
        Reservation = 0x08,
        [Description("Всегда свободно"), System.Obsolete("Считается устаревшим")]
        AlwaysFreely = 0x09,
        [Description("Вызов на дом")]
        HouseCall = 0x0A,
        [Description("Отгул")]
        CompensatoryHoliday = 0x0B,
        [Description("Отсутствие по производственной необходимости")]
        BusinessNeed = 0x0C,
        [Description("Проф. день")]
        ProfDay = 0x0D,
        [Description("Платно")]
        Paid = 0x0E,
        [Description("Бронь через Интернет")]
        Internet = 0x0F,
        [Description("Бронь через Интернет (платно)")]
        IntrenetPaid = 0x10,
        [Description("Целевой прием")]
        TargetReception = 0x11,
        [Description("Прием по предварительной записи")]
        PreRecorded = 0x12
    }

    public enum ScheduleViewModes
    {
        Month,
        Week,
        Day
    }

    /// <summary>
    /// OK = 0 is also the default for an unset StatusQuery.
    /// </summary>
    public enum StatusQuery
    {
        OK = 0,
        NO = 1,
        ExternalError = 2,
        IncorrectRequest = 3,
        AccessDeniedByLogin = 4,
        AccessDeniedByIPAddress = 5,
        IntegrationServiceError = 6
    }

    public enum TerritoryType
    {
        Unknown = 0,
        RegionalImportance = 1,
        RegionsArea = 2
    }

    public enum TroubleTicketStatus
    {
        [Description("Новая")]
        New = 0,
        [Description("Отправлена в техподдержку")]
        SentToSupport = 1,
        [Description("Отправлен ответ")]
        SentAnswer = 2
    }

    public enum TroubleTicketType
    {
        [Description("Неизвестно")]
        Unknown = 0,
        [Description("Ошибка авторизации")]
        Authorization = 1,
        [Description("Ошибка бронирования талона")]
        AppointmentCreation = 2
    }
}
