/*
 * Calls AdapterERService in process for clinics, staff, schedules, patients, appointments and home
 * calls, checking statuses and mapped fields against the sample data. Read-only tests pin exact
 * counts and codes from that data, while the booking and home-call tests create rows, read them
 * back through the list and get methods and then cancel them. Malformed parameters and refused
 * bookings come back as IncorrectRequest with a status cause text, and unknown ids as NO. FreeSlot
 * and HomeCalls are the shared lookups several tests go through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using BrinoFen;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The service's functions through AdapterERService against the SQL Server stand-in and its
    /// sample data (stubs/schema.sql).
    /// </summary>
    [Collection("database")]
    public class ServiceFunctionTests
    {
        const string Pass = "secret";
        readonly AdapterERService _service = new AdapterERService();
        static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");
        static readonly string InAWeek = DateTime.Today.AddDays(7).ToString("yyyy-MM-dd");

        [Fact]
        public void GetLpuListLabelsEachClinic()
        {
            var result = _service.GetLpuList(Pass);
            Assert.Equal(StatusQuery.OK, result.Status);
            Dictionary<int, LpuInfo> byCode = result.Content.ToDictionary(l => l.Code);
            // Clinic codes must be exactly 1 to 4; each later line checks a label, parent or flag
            // that differs among them.
            Assert.Equal(new[] { 1, 2, 3, 4 }, byCode.Keys.OrderBy(k => k));
            Assert.Equal(LpuInfo.LpuLabels.Normal, byCode[1].Label);
            Assert.Equal(LpuInfo.LpuLabels.NoStaffAvailableForVisit, byCode[2].Label);
            Assert.Equal(1, byCode[2].ParentLpuId);
            Assert.Equal(LpuInfo.LpuLabels.NoInternetTalons, byCode[4].Label);
            Assert.Equal(LpuInfo.CreateTimeCard.Normal, byCode[3].IsCreateAmbCard);
            Assert.Equal(LpuInfo.CreateTimeCard.NotAvailable, byCode[1].IsCreateAmbCard);
            Assert.Equal(LpuInfo.LpuKind.Dispanser, byCode[4].Kind);
            // MaxPeriod is read twice 20 ms apart and must grow, so it is recomputed from the
            // current time on each read.
            DateTime windowEnd = Constants.MaxPeriod;
            System.Threading.Thread.Sleep(20);
            Assert.True(Constants.MaxPeriod > windowEnd);
        }

        [Fact]
        public void GetLpuInfoAnswersKnownUnknownAndMalformedIds()
        {
            var known = _service.GetLpuInfo(Pass, "3");
            Assert.Equal(StatusQuery.OK, known.Status);
            Assert.Equal("Детская поликлиника № 3", known.Content.FullName);
            Assert.Equal(3, known.Content.Id);
            // Three outcomes by id: a known number is OK, the unknown 99 is NO, and text that is
            // not a number is IncorrectRequest with its own cause.
            Assert.Equal(StatusQuery.NO, _service.GetLpuInfo(Pass, "99").Status);
            var malformed = _service.GetLpuInfo(Pass, "x");
            Assert.Equal(StatusQuery.IncorrectRequest, malformed.Status);
            Assert.Equal("Параметр не является числом", malformed.StatusCause);
        }

        [Fact]
        public void MedicalStaffListGivesARowPerPostWithAreasOnTheFirst()
        {
            // Doctor D101 in clinic 1 holds two posts and comes back as two rows with the same
            // code, one per specialization 10 and 11.
            var result = _service.MedicalStaffListByLpuId(Pass, "1");
            Assert.Equal(StatusQuery.OK, result.Status);
            Assert.Equal(2, result.Content.Count);
            Assert.All(result.Content, d => Assert.Equal("D101", d.Code));
            Assert.Equal(new[] { "10", "11" }, result.Content.Select(d => d.SpecializationList[0].Code));
            // Area names are sorted before comparing, so their returned order does not matter;
            // only the first row carries areas.
            Assert.Equal(new[] { "Участок 1", "Участок 2" }, result.Content[0].Areas.Select(a => a.Name).OrderBy(n => n));
            Assert.Null(result.Content[1].Areas);
            // The talon type is checked on the first row only.
            Assert.Equal(MedicalStaffInfo.TalonTypes.InternetTalon, result.Content[0].TalonType);
        }

        [Fact]
        public void ScheduleShowsBookedAndFreeSlots()
        {
            var result = _service.GetMedicalStaffSchedule(Pass, "1", "D101");
            Assert.Equal(StatusQuery.OK, result.Status);
            // D101 in clinic 1 has 20 slots; slot 0 is booked by patient 504, so it cannot be
            // signed into and reads Unavailable, while slot 2 is open to web booking for adults.
            Assert.Equal(20, result.Content.Count);
            ScheduleItemInfo booked = result.Content[0];
            Assert.Equal(504, booked.AssignedAppointment.PatientId);
            Assert.False(booked.CanSignIn);
            Assert.Equal(AvailabilityStatus.Unavailable, booked.AvailabilityStatus);
            Assert.Equal("Петров", booked.Staff.LastName);
            Assert.Equal(AvailabilityStatus.AvailableForWeb, result.Content[2].AvailabilityStatus);
            Assert.Equal(ScheduleAge.Adult, result.Content[2].Age);
        }

        [Fact]
        public void ScheduleByDateKeepsToThePeriodAndRejectsBadDates()
        {
            string tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            // The end bound carries a time, tomorrow 23:59, so the whole of tomorrow is covered;
            // all four slots must fall on that date.
            var result = _service.GetMedicalStaffScheduleByDate(Pass, "3", "D301", tomorrow, tomorrow + " 23:59");
            Assert.Equal(StatusQuery.OK, result.Status);
            Assert.Equal(4, result.Content.Count);
            Assert.All(result.Content, s => Assert.Equal(DateTime.Today.AddDays(1), s.BeginTime.Date));
            // A date that does not parse gives IncorrectRequest with its own cause.
            var bad = _service.GetMedicalStaffScheduleByDate(Pass, "3", "D301", "tomorrow", tomorrow);
            Assert.Equal(StatusQuery.IncorrectRequest, bad.Status);
            Assert.Equal("Параметр не является датой", bad.StatusCause);
        }

        [Fact]
        public void PatientByLoginDataListsEveryClinicWithACardAndTheBan()
        {
            // Arguments are document number, policy number and birthday; the patient has cards in
            // clinics 1 and 2, listed in that order.
            var result = _service.GetPatientByLoginData(Pass, "4510123456", "7700000000000001", "1980-05-17");
            Assert.Equal(StatusQuery.OK, result.Status);
            Assert.Equal("501-1", result.Content.Id);
            Assert.Equal(new[] { 1, 2 }, result.Content.LpuListAvailable.Select(l => l.Code));
            Assert.Equal(PatientInfo.StateBan.Normal, result.Content.Status.Code);
            // A banned patient is still returned with RecordBan; the same data with the birthday
            // one day later finds no one.
            var blocked = _service.GetPatientByLoginData(Pass, "4512111111", "7700000000000003", "1975-01-02");
            Assert.Equal(PatientInfo.StateBan.RecordBan, blocked.Content.Status.Code);
            Assert.Equal(StatusQuery.NO, _service.GetPatientByLoginData(Pass, "4512111111", "7700000000000003", "1975-01-03").Status);
        }

        [Fact]
        public void PatientInConcreteLpuByCardAndTheNotFoundPatientForTwoCards()
        {
            // With null document and policy, card 2-501 plus birthday identifies the patient, and
            // only clinic 2 is listed.
            var byCard = _service.GetPatientByLoginDataFromConcreteLpu(Pass, "2", null, null, "1980-05-17", "2-501");
            Assert.Equal(StatusQuery.OK, byCard.Status);
            Assert.Equal("501-1", byCard.Content.Id);
            Assert.Equal(2, byCard.Content.LpuListAvailable.Single().Code);
            // These login data match two cards in clinic 2, which gives OK with a not-found
            // patient, detected through IsNotFound, rather than a NO status.
            var twoCards = _service.GetPatientByLoginDataFromConcreteLpu(Pass, "2", "4513222222", "7700000000000004", "1990-03-04", null);
            Assert.Equal(StatusQuery.OK, twoCards.Status);
            Assert.True(twoCards.Content.IsNotFound());
        }

        [Fact]
        public void AppointmentIsBookedListedReadAndRefused()
        {
            // FreeSlot takes the first slot with CanSignIn, so the booking does not depend on a
            // fixed slot index.
            ScheduleItemInfo slot = FreeSlot("1", "D101");
            var created = _service.CreateNewAppointment(Pass, slot.Id, "501-1", "+7 900 000-00-00", "a@example.org");
            Assert.Equal(StatusQuery.OK, created.Status);
            string id = created.Content;

            // The id is read back with its dashes turned into underscores, and the service must
            // accept that form too.
            var read = _service.GetAppointmentById(Pass, id.Replace("-", "_"));
            Assert.Equal(StatusQuery.OK, read.Status);
            Assert.Equal(slot.Id, read.Content.ScheduleInfo.Id);
            Assert.Equal("Иванов", read.Content.Patient.LastName);
            Assert.Equal("a@example.org", read.Content.Email);
            Assert.Equal("D101", read.Content.Staff.Code);
            Assert.Equal(AppointmentInfo.AppointmentState.New, read.Content.State);
            // The state is changed only on the local object, to check the text GetStateString
            // gives for NewButCannotRefused; nothing is sent back.
            read.Content.State = AppointmentInfo.AppointmentState.NewButCannotRefused;
            Assert.Equal("активный, удалить нельзя", read.Content.GetStateString());

            // Booking the same slot again is refused as IncorrectRequest with the slot-taken
            // message.
            var again = _service.CreateNewAppointment(Pass, slot.Id, "501-1", null, null);
            Assert.Equal(StatusQuery.IncorrectRequest, again.Status);
            Assert.Contains("данное время уже занято", again.StatusCause);

            // The last argument selects the list: 0 gives active appointments only, while 1 also
            // includes canceled ones, which is how the refused appointment is still found with
            // state Canceled.
            var active = _service.GetAppointmentListByPatientLoginData(Pass, "4510123456", "7700000000000001", "1980-05-17", "0");
            Assert.Contains(active.Content, a => a.Id == id && a.CardNumber == "1-501");

            Assert.Equal(StatusQuery.OK, _service.RefuseAppointment(Pass, id).Status);
            active = _service.GetAppointmentListByPatientLoginData(Pass, "4510123456", "7700000000000001", "1980-05-17", "0");
            Assert.DoesNotContain(active.Content, a => a.Id == id);
            var all = _service.GetAppointmentListByPatientLoginData(Pass, "4510123456", "7700000000000001", "1980-05-17", "1");
            Assert.Equal(AppointmentInfo.AppointmentState.Canceled, all.Content.Single(a => a.Id == id).State);
            // Refusing the same appointment twice is IncorrectRequest, and the unknown id 1-99 is
            // NO.
            Assert.Equal(StatusQuery.IncorrectRequest, _service.RefuseAppointment(Pass, id).Status);
            Assert.Equal(StatusQuery.NO, _service.GetAppointmentById(Pass, "1-99").Status);
        }

        [Fact]
        public void BookingRefusalsComeBackAsTheirMessages()
        {
            // Patient 501-1 cannot take a children's slot of D301 in clinic 3, and patient 502-3
            // cannot take an adult slot of D101; each refusal returns its own message.
            var childrenSlot = _service.CreateNewAppointment(Pass, FreeSlot("3", "D301").Id, "501-1", null, null);
            Assert.Equal(StatusQuery.IncorrectRequest, childrenSlot.Status);
            Assert.Contains("Вы не можете записаться на время приема для детей", childrenSlot.StatusCause);
            var adultSlot = _service.CreateNewAppointment(Pass, FreeSlot("1", "D101").Id, "502-3", null, null);
            Assert.Contains("Вы не можете записаться на время приема для взрослых", adultSlot.StatusCause);
            // Slot 3 of D101's schedule is expected to be closed for booking, giving the
            // time-unavailable message.
            ScheduleItemInfo closed = _service.GetMedicalStaffSchedule(Pass, "1", "D101").Content[3];
            var notOpen = _service.CreateNewAppointment(Pass, closed.Id, "501-1", null, null);
            Assert.Contains("выбранное время недоступно для записи", notOpen.StatusCause);
        }

        [Fact]
        public void TimeCardGivesThePatientACardInTheClinic()
        {
            // The birthday is computed as eight years before today, and the same value is used for
            // lookup; after the card is made in clinic 1 the patient is found there as 502-3.
            Assert.Equal(StatusQuery.OK, _service.СreateTimeCardPatient(Pass, "4611654321", "7700000000000002", DateTime.Today.AddYears(-8).ToString("yyyy-MM-dd"), "1").Status);
            var found = _service.GetPatientByLoginDataFromConcreteLpu(Pass, "1", "4611654321", "7700000000000002", DateTime.Today.AddYears(-8).ToString("yyyy-MM-dd"), null);
            Assert.Equal("502-3", found.Content.Id);
            // Arbitrary document and policy values answer IncorrectRequest.
            Assert.Equal(StatusQuery.IncorrectRequest, _service.СreateTimeCardPatient(Pass, "1", "2", "2000-01-01", "1").Status);
        }

        [Fact]
        public void HomeCallHoursAndDutyDoctors()
        {
            var hours = _service.GetTimeTableHomeCall(Pass, "1");
            // Clinic 1 takes home calls on Monday, Wednesday and Friday, in that order, the first
            // from 08:00.
            Assert.Equal(new[] { Enums.Day.Monday, Enums.Day.Wednesday, Enums.Day.Friday }, hours.Content.Select(h => h.Weekday).ToArray());
            Assert.Equal("08:00", hours.Content[0].From);
            // Six duty entries over the coming week, the first for D101; entry 1 has a single
            // interval starting at 12:00.
            var staffs = _service.GetHomeMedicalStaffs(Pass, "1", Today, InAWeek);
            Assert.Equal(6, staffs.Content.Count);
            Assert.Equal("D101", staffs.Content[0].Staff.Code);
            Assert.Equal("12:00", staffs.Content[1].Schedule.Day.Intervals.Single().From);
            var written = new MemoryStream();
            // Serializing the whole response shows the interval start is written as the text
            // element 12:00.
            new DataContractSerializer(typeof(GetHomeMedicalStaffsResponse)).WriteObject(written, staffs);
            Assert.Contains("<From>12:00</From>", Encoding.UTF8.GetString(written.ToArray()));
        }

        [Fact]
        public void HomeCallIsCreatedListedAndCanceled()
        {
            // Two days ahead for patient 501-1; the random Reason is the tag used to find this
            // call again.
            var request = new CreateHomeCallRequest
            {
                LpuId = 1, StaffId = "D101", Date = DateTime.Today.AddDays(2), PatientPolicyNumber = "7700000000000001",
                PatientDocumentNumber = "4510123456", PatientBirthday = new DateTime(1980, 5, 17),
                Additions = new HomeCallAdditions { Address = "ул. Ленина, 10", City = "Москва", Reason = Guid.NewGuid().ToString() }
            };
            var created = _service.CreateHomeCall(Pass, request);
            Assert.Equal(StatusQuery.OK, created.Status);

            // The call is found by date and by its reason appearing inside Additions.Address, so
            // the list must carry the reason within the address text.
            HomeCallInfo call = HomeCalls().Single(c => c.Date == request.Date && c.Additions.Address.Contains(request.Additions.Reason));
            Assert.Equal(Enums.StatusHomeCall.Registered, call.Status);
            Assert.Equal("501-1", call.Patient.Id);

            var delete = new DeleteHomeCallRequest { Id = created.Content.Id, RejectReason = "выздоровел" };
            Assert.Equal(StatusQuery.OK, _service.DeleteHomeCall(Pass, delete).Status);
            Assert.Equal(Enums.StatusHomeCall.Canceled, HomeCalls().Single(c => c.Date == request.Date && c.Additions.Address.Contains(request.Additions.Reason)).Status);
            // Deleting a call that is already canceled answers NO.
            Assert.Equal(StatusQuery.NO, _service.DeleteHomeCall(Pass, delete).Status);
        }

        /// <summary>
        /// Clinic 1 home calls from today to a week ahead; asserts OK before handing back the list.
        /// </summary>
        List<HomeCallInfo> HomeCalls()
        {
            var result = _service.GetHomeCallsByLpu(Pass, "1", Today, InAWeek);
            Assert.Equal(StatusQuery.OK, result.Status);
            return result.Content;
        }

        /// <summary>
        /// First slot of the doctor's schedule with CanSignIn; First throws if none is free,
        /// failing the calling test.
        /// </summary>
        ScheduleItemInfo FreeSlot(string lpuId, string doctor)
        {
            return _service.GetMedicalStaffSchedule(Pass, lpuId, doctor).Content.First(s => s.CanSignIn);
        }
    }
}
