/*
 * Holds the state of one appointment booking: login data, the found patient and card, chosen
 * territory, LPU, doctor, slot and day, and the lists offered at each step. Most members are plain
 * properties set by callers. The computed ones decide which patient record applies: HasPatientCard
 * needs a card in Normal state, IsDispancerMode also needs a dispensary-kind LPU, and
 * ActualPatientCard falls back to Patient otherwise.
 */
using System.Collections.Generic;

namespace BrinoFen
{
    public class RecordModel
    {
        public PatientLoginDataInfo LoginData { get; set; }
        public PatientInfo Patient { get; set; }

        public InsuredPatient InsuredPatient { get; set; }
        public PatientInfo PatientCard { get; set; }

        public TerritoryInfo Territory { get; set; }
        public LpuInfo Lpu { get; set; }
        public MedicalStaffInfo Staff { get; set; }
        public ScheduleItemInfo Slot { get; set; }

        public System.DateTime? StartDay { get; set; }
        public string DoctorRoom { get; set; }

        public System.DateTime? SelectedDay { get; set; }
        public AppointmentInfo Appointment { get; set; }
        public IList<LpuInfo> LpuList { get; set; }
        public IList<LpuInfo> LpuListByTerritory { get; set; }
        public IList<TerritoryInfo> Territories { get; set; }
        public IList<MedicalStaffInfo> StaffList { get; set; }
        public ScheduleViewModes ScheduleViewMode { get; set; }
        public IList<DaySchedule> Schedule { get; set; }
        public string FeedBack { get; set; }
        public bool HasPatientCard
        {
            get 
            { 
                // A null card, or one marked NotFound, Anonimous or MoreDataNeed, counts as no
                // card.
                return this.PatientCard != null && this.PatientCard.State == PatientInfo.PatientState.Normal;
            }
        }

        public bool IsDispancerMode
        {
            get
            {
                if (this.Lpu != null)
                {
                    // Only these two kinds qualify; Polyclinic or HeadLpuWithSchedule give false
                    // even with a card.
                    if (this.Lpu.Kind == LpuInfo.LpuKind.Dispanser || this.Lpu.Kind == LpuInfo.LpuKind.HeadDispanserWithSchedule)
                    {
                        return this.HasPatientCard;
                    }
                }
                return false;
            }
        }

        public PatientInfo ActualPatientCard
        {            
            get 
            {
                // Returns null when there is no usable card and Patient is unset.
                return this.HasPatientCard ? this.PatientCard : this.Patient;
            }
        }

        public string LpuArea { get; set; }
        public IList<string> LpuAreaList { get; set; }

        public string Specialization { get; set; }
        public IList<string> SpecializationList { get; set; }

        public bool ShowExternalReferences { get; set; }

        /// <summary>
        /// Номер транзакции записи платного пациента
        /// </summary>
        public string TransactionNumber { get; set; }
    }
}
