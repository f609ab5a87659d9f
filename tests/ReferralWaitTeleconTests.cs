/*
 * Drives the referral, waiting-list and telecon-request operations of AdapterERService in process
 * with a fixed pass, reading each change back through the by-clinic list methods. Referral tests
 * create their own referral through CreateReferral, so each test finds its rows by id or by a
 * random reason. Wait tests create their waits, while telecon tests change the state of existing
 * rows of clinic 1. Dates reach the service as yyyy-MM-dd strings, and list periods run from today
 * to tomorrow unless a test widens them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using BrinoFen;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Referrals, waiting list, telecon requests and appointments by clinic through
    /// AdapterERService against the SQL Server stand-in.
    /// </summary>
    [Collection("database")]
    public class ReferralWaitTeleconTests
    {
        const string Pass = "secret";
        /// <summary>
        /// xUnit builds the class once per test, so each test gets its own service instance.
        /// </summary>
        readonly AdapterERService _service = new AdapterERService();
        /// <summary>
        /// Computed once per run from the local date, in the form the list methods parse.
        /// </summary>
        static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");
        static readonly string Tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");

        string CreateReferral(string reason)
        {
            // Source clinic 2, target clinic 4, specialization 14 and the login data of patient
            // 501-1; only the reason varies between calls.
            var created = _service.CreateReferral(Pass, new CreateReferralRequest
            {
                LpuId = 2, StaffId = 77, TargetLpuId = 4, Type = Enums.ReferralType.Consultation,
                TargetSpecializationId = 14, PatientPolicyNumber = "7700000000000001",
                PatientDocumentNumber = "4510123456", PatientBirthday = new DateTime(1980, 5, 17), MKB = "L30.9",
                Reason = reason, SourceLpuCardNumber = "2-501", SocialStatusId = 3, BenefitId = 5
            });
            Assert.Equal(StatusQuery.OK, created.Status);
            // Content.Id is a string; the decline and distribute requests take it back as an int.
            return created.Content.Id;
        }

        [Fact]
        public void ReferralIsStoredAndReadBack()
        {
            string reason = Guid.NewGuid().ToString();
            string id = CreateReferral(reason);

            Referral referral = _service.GetReferral(Pass, id).Content;
            Assert.Equal(id, referral.Id);
            // Staff code comes back as the string 77 while clinic codes are ints, and the patient
            // is identified as 501-1, not by the card 2-501.
            Assert.Equal("77", referral.Staff.Code);
            Assert.Equal(2, referral.Staff.Lpu.Code);
            Assert.Equal(4, referral.TargetLpu.Code);
            Assert.Equal("Врач-дерматовенеролог", referral.Specialization.Value);
            Assert.Equal(Enums.ReferralType.Consultation, referral.Type);
            Assert.Equal(reason, referral.Reason);
            Assert.Equal("L30.9", referral.MKB);
            Assert.Equal(5, referral.BenefitId);
            Assert.Equal("2-501", referral.SourceLpuCardNumber);
            Assert.Equal(3, referral.SocialStatusId);
            Assert.Equal("501-1", referral.Patient.Id);
            Assert.Equal(Enums.CodeState.New, referral.State.Code);
            Assert.Null(referral.Appointment);

            // The referral must be listed under both source clinic 2 and target clinic 4, but not
            // under clinic 1.
            foreach (string lpu in new[] { "2", "4" })
                Assert.Contains(_service.GetReferralsByLpu(Pass, lpu, Today, Tomorrow).Content, r => r.Id == id);
            Assert.DoesNotContain(_service.GetReferralsByLpu(Pass, "1", Today, Tomorrow).Content, r => r.Id == id);
            // An unknown referral id answers NO rather than throwing.
            Assert.Equal(StatusQuery.NO, _service.GetReferral(Pass, "999999").Status);
        }

        [Fact]
        public void ReferralIsDeclinedOrDistributedOnlyWhileNew()
        {
            string declined = CreateReferral("decline");
            var decline = _service.DeclineReferral(Pass, new DeclineReferralRequest { Id = int.Parse(declined), RejectReason = "нет мест" });
            Assert.True(decline.Content.Result);
            Referral read = _service.GetReferral(Pass, declined).Content;
            Assert.Equal(Enums.CodeState.Canceled, read.State.Code);
            Assert.Equal("нет мест", read.State.Cause);
            Assert.Equal("нет мест", read.RejectReason);

            // Distributing an already canceled referral is refused with Result false and a reason
            // text; only a New referral takes a state change.
            var again = _service.DistributeReferral(Pass, new DistributeReferralRequest { Id = int.Parse(declined), AppontmentId = 10001 });
            Assert.False(again.Content.Result);
            Assert.Equal("Направление уже обработано", again.Content.Reason);

            string distributed = CreateReferral("distribute");
            Assert.True(_service.DistributeReferral(Pass, new DistributeReferralRequest { Id = int.Parse(distributed), AppontmentId = 9001 }).Content.Result);
            GetReferralResponse response = _service.GetReferral(Pass, distributed);
            // Writing to Stream.Null only checks that a referral with an appointment serializes
            // without an exception; the bytes are discarded.
            new DataContractSerializer(typeof(GetReferralResponse)).WriteObject(Stream.Null, response);
            read = response.Content;
            Assert.Equal(Enums.CodeState.Distributed, read.State.Code);
            // Appointment 9001 is read back as 9001-1, the same number-dash-number form used for
            // patient ids.
            Assert.Equal("9001-1", read.Appointment.Id);
            Assert.Equal(AppointmentInfo.AppointmentState.New, read.Appointment.State);
            // An unknown referral id gives Result false in the content.
            Assert.False(_service.DeclineReferral(Pass, new DeclineReferralRequest { Id = 999999, RejectReason = "x" }).Content.Result);
        }

        [Fact]
        public void AppointmentsByLpuKeepToTheClinicAndPeriod()
        {
            // Clinic 3 from today through three days ahead: patient 502-3 must have exactly two
            // appointments, every row's staff belongs to clinic 3, and the first row carries card
            // number 3-502.
            var result = _service.GetAppointmentsByLpu(Pass, "3", Today, DateTime.Today.AddDays(3).ToString("yyyy-MM-dd"));
            Assert.Equal(StatusQuery.OK, result.Status);
            Assert.Equal(2, result.Content.Count(a => a.Patient.Id == "502-3"));
            Assert.All(result.Content, a => Assert.Equal(3, a.Staff.Lpu.Code));
            Assert.Equal("3-502", result.Content[0].CardNumber);
        }

        [Fact]
        public void WaitIsCreatedActivatedAndDeleted()
        {
            var request = new CreateWaitRequest
            {
                LpuId = 3, PatientPolicyNumber = "7700000000000001", PatientDocumentNumber = "4510123456",
                PatientBirthday = new DateTime(1980, 5, 17), DateFrom = DateTime.Today, DateTill = DateTime.Today.AddDays(14),
                TimeFrom = DateTime.Today.AddHours(9), TimeTill = DateTime.Today.AddHours(12), SpecializationId = 52,
                StaffId = 301, Weekdays = new List<Enums.Day> { Enums.Day.Monday, Enums.Day.Thursday }
            };
            // The same request is sent twice to get two separate waits, one to activate and one to
            // delete, so neither change affects the other's checks.
            int activated = int.Parse(_service.CreateWait(Pass, request).Content.Id);
            int deleted = int.Parse(_service.CreateWait(Pass, request).Content.Id);

            Wait wait = Waits().Single(w => w.Id == activated);
            Assert.Equal(Enums.WaitState.New, wait.State);
            // Weekdays come back in the order they were submitted.
            Assert.Equal(new[] { Enums.Day.Monday, Enums.Day.Thursday }, wait.Weekdays.ToArray());
            Assert.Equal("501-1", wait.Patient.Id);
            Assert.Equal("Врач-педиатр участковый", wait.Specialization.Value);
            Assert.Equal(DateTime.Today.AddHours(9), wait.TimeFrom);

            // Activation links appointment 9002, read back later as 9002-1.
            Assert.Equal(StatusQuery.OK, _service.ActivateWait(Pass, new ActivateWaitRequest { Id = activated, AppontmentId = 9002 }).Status);
            Assert.Equal(StatusQuery.OK, _service.DeleteWait(Pass, new DeleteWaitRequest { Id = deleted, RejectReason = "отказ" }).Status);
            // Waits re-reads the list on each call, so these checks see the stored state.
            Assert.Equal(Enums.WaitState.Activated, Waits().Single(w => w.Id == activated).State);
            Assert.Equal("9002-1", Waits().Single(w => w.Id == activated).Appointment.Id);
            Assert.Equal(Enums.WaitState.Canceled, Waits().Single(w => w.Id == deleted).State);

            // An unknown wait id answers NO with a cause containing waitNotFound.
            var unknown = _service.DeleteWait(Pass, new DeleteWaitRequest { Id = 999999 });
            Assert.Equal(StatusQuery.NO, unknown.Status);
            Assert.Contains("waitNotFound", unknown.StatusCause);
        }

        [Fact]
        public void TeleconRequestsAreListedAcceptedAndDeclined()
        {
            // The last seven days must hold exactly one request for clinic 1, or Single throws;
            // the sixty-day window further down also reaches the older request 7002.
            List<TeleconRequest> recent = Telecons(DateTime.Today.AddDays(-7));
            TeleconRequest request = recent.Single();
            Assert.Equal(7001, request.TeleconId);
            Assert.True(request.IsUrgent);
            Assert.Equal("D101", request.TargetStaff.Code);

            // Acceptance is checked by re-reading the same seven-day window, whose single request
            // must now be Accepted.
            Assert.Equal(StatusQuery.OK, _service.AcceptTeleconRequest(Pass, new AcceptTeleconRequestRequest { Id = request.Id }).Status);
            Assert.Equal(Enums.TeleconState.Accepted, Telecons(DateTime.Today.AddDays(-7)).Single().State);

            TeleconRequest older = Telecons(DateTime.Today.AddDays(-60)).Single(t => t.TeleconId == 7002);
            // The decline reason is stored and comes back as RejectReason.
            Assert.Equal(StatusQuery.OK, _service.DeclineTeleconRequest(Pass, new DeclineTeleconRequestRequest { Id = older.Id, Reason = "нет врача" }).Status);
            older = Telecons(DateTime.Today.AddDays(-60)).Single(t => t.TeleconId == 7002);
            Assert.Equal(Enums.TeleconState.Declined, older.State);
            Assert.Equal("нет врача", older.RejectReason);

            // An unknown telecon request id answers NO.
            Assert.Equal(StatusQuery.NO, _service.AcceptTeleconRequest(Pass, new AcceptTeleconRequestRequest { Id = 999999 }).Status);
        }

        /// <summary>
        /// Clinic 3 waits from today to tomorrow, a window that takes in waits created with
        /// DateFrom today.
        /// </summary>
        List<Wait> Waits()
        {
            return _service.GetWaitsByLpu(Pass, "3", Today, Tomorrow).Content;
        }

        /// <summary>
        /// Clinic 1 telecon requests from the given day to tomorrow; asserts OK before handing back
        /// the list.
        /// </summary>
        List<TeleconRequest> Telecons(DateTime from)
        {
            var result = _service.GetTeleconRequestsByLpu(Pass, "1", from.ToString("yyyy-MM-dd"), Tomorrow);
            Assert.Equal(StatusQuery.OK, result.Status);
            return result.Content;
        }
    }
}
