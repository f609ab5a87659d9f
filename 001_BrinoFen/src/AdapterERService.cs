/*
 * Exposes a WCF service whose operations check a caller pass string, turn string arguments into
 * ids, dates and flags, and hand the call to a new OnlineReceptionOfficeDataAccessLayer. The
 * operations cover Lpu lists, staff schedules, patient lookup, appointments, referrals, waits,
 * home calls and teleconsultation requests. Each operation returns a response object carrying a
 * StatusQuery: AccessDeniedByLogin when the pass check fails, OK or NO after the data call, and
 * IncorrectRequest or NO with the exception message when code inside its try block throws. The
 * response classes at the end fix the serialized shape: Status first, then an optional cause and,
 * for data-returning operations, optional Content. The class declares no fields and runs one
 * instance per call, so requests share no state here and operations can be called in any order.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Runtime.Serialization;
using BrinoFen.Check;
using System.Collections.Generic;
using System.IO;
using LorneTra.GeneralScope;
using System.Web;

namespace BrinoFen
{
    /// <summary>
    /// PerCall builds a new service object for every request, which is why each method creates its
    /// own data-access object instead of keeping one in a field. UseSynchronizationContext = false
    /// lets calls run without being marshalled onto a captured synchronization context.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, UseSynchronizationContext = false)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class AdapterERService : IAdapterERService
    {
        #region Методы ФЛК

        //Получить список МО
        public AdapterERServiceResponseLpuList GetLpuList(string pass)
        {
            // Every operation gates on Checks.CheckPass before any data access. A failed check
            // returns a fresh response with only AccessDeniedByLogin set, and because StatusCause
            // and Content use EmitDefaultValue = false, the reply then carries Status alone.
            if (Checks.CheckPass(pass))
            {
                AdapterERServiceResponseLpuList result = new AdapterERServiceResponseLpuList();
                try
                {
                    // The data-access object lives only for this call; nothing is reused between
                    // operations or requests.
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // The clinic list is limited to the period from Constants.MinPeriod to
                    // Constants.MaxPeriod. Callers cannot choose the range.
                    result.Content = data.GetLpuList(Constants.MinPeriod, Constants.MaxPeriod);
                    // Only a null result maps to NO. An empty list is not null, so it still
                    // reports OK with an empty Content.
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else 
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    // Any exception raised inside the try, whether from building the data layer or
                    // from the query, ends here and is sent to the caller as IncorrectRequest with
                    // the exception message as StatusCause.
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            else
                return new AdapterERServiceResponseLpuList { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Получить информацию об МО по id
        public AdapterERServiceResponseLpuInfo GetLpuInfo(string pass, string id)
        {
            if (Checks.CheckPass(pass))
            {
                AdapterERServiceResponseLpuInfo result = new AdapterERServiceResponseLpuInfo();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // The id text goes through Checks.GetInt before the lookup. If that conversion
                    // throws, the catch below reports IncorrectRequest and the data layer is never
                    // queried.
                    result.Content = data.GetLpuInfoByCode(Checks.GetInt(id));
                    // NO here means the lookup returned null for the converted code.
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            else
                return new AdapterERServiceResponseLpuInfo { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Получить список должностей по МО
        public AdapterERServiceResponseMedicalStaffInfoList MedicalStaffListByLpuId(string pass, string lpuId)
        {
            if (Checks.CheckPass(pass))
            {
                AdapterERServiceResponseMedicalStaffInfoList result = new AdapterERServiceResponseMedicalStaffInfoList();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // Same conversion as GetLpuInfo: lpuId arrives as text and reaches
                    // GetDoctorsList as an int.
                    result.Content = data.GetDoctorsList(Checks.GetInt(lpuId));
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            // There is no else branch; control reaches this line only when the pass check failed,
            // because the success branch always returns inside the if.
            return new AdapterERServiceResponseMedicalStaffInfoList { Status = StatusQuery.AccessDeniedByLogin }; 
        }
        //Получить расписание должности в указанной МО
        public AdapterERServiceResponseScheduleItemInfoList GetMedicalStaffSchedule(string pass, string lpuId, string medicalStaffId)
        {
            if (Checks.CheckPass(pass))
            {
                AdapterERServiceResponseScheduleItemInfoList result = new AdapterERServiceResponseScheduleItemInfoList();
                try
                {
                    // Only the staff id is URL-decoded; lpuId is not. For example, "a%2Fb" reaches
                    // the data layer as "a/b", and a "+" becomes a space.
                    string medicalStaffIdDecode = HttpUtility.UrlDecode(medicalStaffId);
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // The period bounds are the same constants GetLpuList uses. Unlike
                    // GetMedicalStaffScheduleByDate, the caller supplies no dates here.
                    result.Content = data.GetDoctorsSchedule(medicalStaffIdDecode, Checks.GetInt(lpuId), Constants.MinPeriod, Constants.MaxPeriod);
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new AdapterERServiceResponseScheduleItemInfoList { Status = StatusQuery.AccessDeniedByLogin }; 
        }
        //Получить расписание должности на указанный период
        public AdapterERServiceResponseScheduleItemInfoList GetMedicalStaffScheduleByDate(string pass, string lpuId, string medicalStaffId, string startDateString, string endDateString)
        {
            if (Checks.CheckPass(pass))
            {
                AdapterERServiceResponseScheduleItemInfoList result = new AdapterERServiceResponseScheduleItemInfoList();
                try
                {
                    // Decoded the same way as in GetMedicalStaffSchedule, so both schedule
                    // operations accept the same encoded staff id.
                    string medicalStaffIdDecode = HttpUtility.UrlDecode(medicalStaffId);
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // Both date strings go through Checks.GetDate. This method does not compare
                    // start and end before passing them on. Arguments are evaluated left to right,
                    // so if any conversion throws, GetDoctorsSchedule is never called.
                    result.Content = data.GetDoctorsSchedule(medicalStaffIdDecode, Checks.GetInt(lpuId), 
                        Checks.GetDate(startDateString), Checks.GetDate(endDateString));
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new AdapterERServiceResponseScheduleItemInfoList { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Авторизация пользователя
        public AdapterERServiceResponsePatientInfo GetPatientByLoginData(string pass, string documentNumber, string policyNumber, string birthDate)
        {
            if (Checks.CheckPass(pass))
            {
                AdapterERServiceResponsePatientInfo result = new AdapterERServiceResponsePatientInfo();
                // This variant always sends lpuId 0 and an empty card number to CheckPerson.
                // GetPatientByLoginDataFromConcreteLpu passes caller-supplied values for both
                // instead.
                int lpuId = 0;
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // Document and policy numbers pass through unchanged; only birthDate is
                    // converted, and a conversion failure surfaces as IncorrectRequest.
                    result.Content = data.CheckPerson(lpuId, documentNumber, policyNumber, Checks.GetDate(birthDate), String.Empty);
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new AdapterERServiceResponsePatientInfo { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Авторизация пользователя в выбранной МО по id МО
        public AdapterERServiceResponsePatientInfo GetPatientByLoginDataFromConcreteLpu(string pass, string lpuId, string documentNumber, string policyNumber, string birthDate, string cardNumber)
        {
           if (Checks.CheckPass(pass))
            {
                AdapterERServiceResponsePatientInfo result = new AdapterERServiceResponsePatientInfo();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // Here the Lpu id is converted from the caller's text, and cardNumber is
                    // passed through exactly as received, null included.
                    result.Content = data.CheckPerson(Checks.GetInt(lpuId), documentNumber, policyNumber, Checks.GetDate(birthDate), cardNumber);
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new AdapterERServiceResponsePatientInfo { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Список записей на прием пациента
        public AdapterERServiceResponseAppointmentList GetAppointmentListByPatientLoginData(string pass, string documentNumber, string policyNumber, string birthDate, string showAll)
        {
            if (Checks.CheckPass(pass))
            {
                AdapterERServiceResponseAppointmentList result = new AdapterERServiceResponseAppointmentList();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // showAll is read as a number and then as a flag: "1" gives 1 and then true,
                    // "0" gives false, and any other integer such as "2" also gives true. A null
                    // string converts to 0, so it gives false. Non-numeric text like "yes" throws
                    // a FormatException, which becomes IncorrectRequest.
                    int isShowAll = Convert.ToInt32(showAll);
                    bool isShowAllBool = Convert.ToBoolean(isShowAll);
                    // The flag is the only difference from a plain lookup by login data; the
                    // identity fields go to the data layer as received, apart from the converted
                    // birth date.
                    result.Content = data.GetAppointmentsListByLoginData(documentNumber, policyNumber, Checks.GetDate(birthDate), isShowAllBool);
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new AdapterERServiceResponseAppointmentList { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Детали одной записи пациента
        public AdapterERServiceResponseAppointmentInfo GetAppointmentById(string pass, string appointmentId)
        {
            {
                if (Checks.CheckPass(pass))
                {
                    // Underscores in the id are turned into hyphens before parsing, so "a_b_c" is
                    // parsed as "a-b-c". This call sits before the try block, so a null
                    // appointmentId throws here instead of producing an IncorrectRequest response.
                    string appointmentIdWitnSeparator = appointmentId.Replace("_", "-");
                    AdapterERServiceResponseAppointmentInfo result = new AdapterERServiceResponseAppointmentInfo();
                    try
                    { 
                        OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                        // If MitatoId.Parse throws on the converted text, the exception is caught
                        // below and reported as IncorrectRequest.
                        MitatoId id = MitatoId.Parse(appointmentIdWitnSeparator);

                        result.Content = data.GetAppointmentFullInfo(id);
                        if (result.Content == null)
                            result.Status = StatusQuery.NO;
                        else
                            result.Status = StatusQuery.OK;
                    }
                    catch (Exception e)
                    {
                        result.Status = StatusQuery.IncorrectRequest;
                        result.StatusCause = e.Message;
                    }

                    // Отладка - сериализация

                    DataContractSerializer ser = new DataContractSerializer(typeof(AppointmentInfo));

                    using (MemoryStream ms = new MemoryStream())
                    {
                        ser.WriteObject(ms, result.Content);
                    }

                    return result;
                }
                return new AdapterERServiceResponseAppointmentInfo { Status = StatusQuery.AccessDeniedByLogin };
            }
        }
        //Создать новую запись пациента
        public AdapterERServiceResponseString CreateNewAppointment(string pass, string scheduleItemId, string patientId, string phone, string email)
        {
            if (Checks.CheckPass(pass))
            {
                AdapterERServiceResponseString result = new AdapterERServiceResponseString();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // The ids are parsed as given. Unlike GetAppointmentById, underscores are not
                    // replaced, so both ids must already use the form MitatoId.Parse accepts.
                    MitatoId id1 = MitatoId.Parse(scheduleItemId);
                    // Both ids must parse before anything is created. If either throws,
                    // CreateAppointment is never reached.
                    MitatoId id2 = MitatoId.Parse(patientId);
                    // The creating user id and the location type are fixed for every appointment
                    // made through this operation; callers cannot supply them.
                    const int userId = 18;
                    const LocationType locationTypeId = LocationType.Site;

                    // email is passed before phone here, the reverse of this method's own
                    // parameter order.
                    AppointmentInfo answer = data.CreateAppointment(id1, id2, email, phone, locationTypeId, userId);
                    // Content is the new appointment's Id as text. If CreateAppointment returns
                    // null, reading answer.Id throws inside the try, and the reply becomes
                    // IncorrectRequest with that exception's message.
                    result.Content = answer.Id.ToString();
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new AdapterERServiceResponseString { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Отменить запись
        public AdapterERServiceResponse RefuseAppointment(string pass, string appointmentId)
        {
            if (Checks.CheckPass(pass))
            {
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // The id is parsed without the underscore-to-hyphen replacement that
                    // GetAppointmentById applies, so the same text can be accepted by one
                    // operation and rejected by the other.
                    MitatoId id = MitatoId.Parse(appointmentId);
                    data.RefuseAppointment(id);
                }
                catch(Exception e)
                {
                    // Failures return immediately. The OK response below is reached only when
                    // RefuseAppointment completed without throwing, so this operation never
                    // reports NO.
                    return new AdapterERServiceResponse(StatusQuery.IncorrectRequest, e.Message);
                }
                return new AdapterERServiceResponse(StatusQuery.OK);
            }
            return new AdapterERServiceResponse(StatusQuery.AccessDeniedByLogin);
        }
        //Добавить запись на прием в ожидающие по номеру талона
        public AdapterERServiceResponse СreateTimeCardPatient(string pass, string documentNumber, string policyNumber,
            string birthDate, string lpuId)
        {
            if (Checks.CheckPass(pass))
            {
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // The converted lpuId comes first in the data-layer call, although it is the
                    // last parameter of this operation. The outcome is OK, IncorrectRequest or
                    // AccessDeniedByLogin, as in RefuseAppointment.
                    data.СreateTimeCardPatient(Checks.GetInt(lpuId), documentNumber, policyNumber, Checks.GetDate(birthDate));
                }
                catch (Exception e)
                {
                    return new AdapterERServiceResponse(StatusQuery.IncorrectRequest, e.Message);
                }
                return new AdapterERServiceResponse(StatusQuery.OK);
            }
            return new AdapterERServiceResponse(StatusQuery.AccessDeniedByLogin);
        }
        //Получить направления по МО
        public GetReferralsResponse GetReferralsByLpu(string pass, string lpuid, string dateStart, string dateEnd)
        {
            if (Checks.CheckPass(pass))
            {
                GetReferralsResponse result = new GetReferralsResponse();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // Unlike the operations above, lpuid is passed on as the raw string with no
                    // Checks.GetInt conversion. Only the two dates are converted here.
                    result.Content = data.GetReferralsByLpu(lpuid, Checks.GetDate(dateStart), Checks.GetDate(dateEnd));
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new GetReferralsResponse { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Получить направление по его id
        public GetReferralResponse GetReferral(string pass, string id)
        {
            if (Checks.CheckPass(pass))
            {
                GetReferralResponse result = new GetReferralResponse();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // The referral id is forwarded as received, with no parsing or decoding in
                    // this method.
                    result.Content = data.GetReferral(id);
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new GetReferralResponse { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Получить записи на прием по МО
        public AdapterERServiceResponseAppointmentList GetAppointmentsByLpu(string pass, string lpuid, string dateStart, string dateEnd)
        {
            if (Checks.CheckPass(pass))
            {
                AdapterERServiceResponseAppointmentList result = new AdapterERServiceResponseAppointmentList();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // Takes the same Lpu id and period arguments as GetReferralsByLpu, but fills
                    // the list response type that GetAppointmentListByPatientLoginData also
                    // returns.
                    result.Content = data.GetAppointmentsByLpu(lpuid, Checks.GetDate(dateStart), Checks.GetDate(dateEnd));
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new AdapterERServiceResponseAppointmentList { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Получить ожидния по МО
        public GetWaitsByLpuResponse GetWaitsByLpu(string pass, string lpuid, string dateStart, string dateEnd)
        {
            if (Checks.CheckPass(pass))
            {
                GetWaitsByLpuResponse result = new GetWaitsByLpuResponse();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // Both dates are converted before the call is made. A conversion failure in
                    // either one means no wait query runs, and the reply is IncorrectRequest.
                    result.Content = data.GetWaitsByLpu(lpuid, Checks.GetDate(dateStart), Checks.GetDate(dateEnd));
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new GetWaitsByLpuResponse { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Получить время приема на дому по МО
        public GetTimeTableHomeCallResponse GetTimeTableHomeCall(string pass, string lpuid)
        {
            if (Checks.CheckPass(pass))
            {
                GetTimeTableHomeCallResponse result = new GetTimeTableHomeCallResponse();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // Only the Lpu id is sent; this lookup has no period.
                    result.Content = data.GetTimeTableHomeCall(lpuid);
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new GetTimeTableHomeCallResponse { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Получить вызовы на дому по МО
        public GetHomeCallsByLpuResponse GetHomeCallsByLpu(string pass, string lpuid, string dateStart, string dateEnd)
        {
            if (Checks.CheckPass(pass))
            {
                GetHomeCallsByLpuResponse result = new GetHomeCallsByLpuResponse();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // Follows the same Lpu-and-period pattern as GetWaitsByLpu, with lpuid passed
                    // through as text.
                    result.Content = data.GetHomeCallsByLpu(lpuid, Checks.GetDate(dateStart), Checks.GetDate(dateEnd));
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new GetHomeCallsByLpuResponse { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Получить докторов для осуществления записи на дому по МО
        public GetHomeMedicalStaffsResponse GetHomeMedicalStaffs(string pass, string lpuid, string dateStart, string dateEnd)
        {
            if (Checks.CheckPass(pass))
            {
                GetHomeMedicalStaffsResponse result = new GetHomeMedicalStaffsResponse();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // Date conversion happens here, in the service. The staff selection itself is
                    // left entirely to GetHomeMedicalStaffs.
                    result.Content = data.GetHomeMedicalStaffs(lpuid, Checks.GetDate(dateStart), Checks.GetDate(dateEnd));
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new GetHomeMedicalStaffsResponse { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Получить запросы на телеконсультацию по МО
        public GetTeleconRequestsByLpuResponse GetTeleconRequestsByLpu(string pass, string lpuid, string dateStart, string dateEnd)
        {
            if (Checks.CheckPass(pass))
            {
                GetTeleconRequestsByLpuResponse result = new GetTeleconRequestsByLpuResponse();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // A null result from the data layer gives NO, and an exception gives
                    // IncorrectRequest, matching the other Lpu-and-period queries.
                    result.Content = data.GetTeleconRequestsByLpu(lpuid, Checks.GetDate(dateStart), Checks.GetDate(dateEnd));
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new GetTeleconRequestsByLpuResponse { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Создать направление
        public CreateReferralResponse CreateReferral(string pass, CreateReferralRequest request)
        {
            if (Checks.CheckPass(pass))
            {
                CreateReferralResponse result = new CreateReferralResponse();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // The request object is handed over whole; this method neither inspects it nor
                    // checks it for null before the call.
                    result.Content = data.CreateReferral(request);
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new CreateReferralResponse { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Отклонить направление
        public DeclineReferralResponse DeclineReferral(string pass, DeclineReferralRequest request)
        {
            if (Checks.CheckPass(pass))
            {
                DeclineReferralResponse result = new DeclineReferralResponse();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // The outcome depends only on the returned Content: OK if it is non-null, NO
                    // if it is null, IncorrectRequest if the call throws.
                    result.Content = data.DeclineReferral(request);
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new DeclineReferralResponse { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Описать распределение направления по МО
        public DistributeReferralResponse DistributeReferral(string pass, DistributeReferralRequest request)
        {
            if (Checks.CheckPass(pass))
            {
                DistributeReferralResponse result = new DistributeReferralResponse();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // Same pass-through of the request object as CreateReferral and
                    // DeclineReferral.
                    result.Content = data.DistributeReferral(request);
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new DistributeReferralResponse { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Создать ожидание
        public CreateWaitResponse CreateWait(string pass, CreateWaitRequest request)
        {
            if (Checks.CheckPass(pass))
            {
                CreateWaitResponse result = new CreateWaitResponse();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // A null Content from CreateWait is reported as NO, not as an error.
                    result.Content = data.CreateWait(request);
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new CreateWaitResponse { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Удалить ожидание
        public DeleteWaitResponse DeleteWait(string pass, DeleteWaitRequest request)
        {
            // The response is built before the pass check and reused for all three outcomes. A
            // thrown exception is reported as NO with its message rather than IncorrectRequest. So
            // for the delete, activate, accept and decline operations NO means the action failed,
            // while in the data-returning operations NO means null Content.
            DeleteWaitResponse result = new DeleteWaitResponse();
            if (Checks.CheckPass(pass))
            {
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    data.DeleteWait(request);
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.NO;
                    result.StatusCause = e.Message;
                    return result;
                }
                // Reached only when DeleteWait returned without throwing; no Content is attached.
                result.Status = StatusQuery.OK;
                return result;
            }
            result.Status = StatusQuery.AccessDeniedByLogin;
            return result;
        }
        //Активировать ожидание
        public ActivateWaitResponse ActivateWait(string pass, ActivateWaitRequest request)
        {
            // Same three-outcome shape as DeleteWait: AccessDeniedByLogin, NO with the exception
            // message, or OK.
            ActivateWaitResponse result = new ActivateWaitResponse();
            if (Checks.CheckPass(pass))
            {
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    // The data layer's return value, if any, is not used; success is judged only
                    // by the absence of an exception.
                    data.ActivateWait(request);
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.NO;
                    result.StatusCause = e.Message;
                    return result;
                }
                result.Status = StatusQuery.OK;
                return result;
            }
            result.Status = StatusQuery.AccessDeniedByLogin;
            return result;
        }
        //Создать вызов на дому
        public CreateHomeCallResponse CreateHomeCall(string pass, CreateHomeCallRequest request)
        {
            if (Checks.CheckPass(pass))
            {
                CreateHomeCallResponse result = new CreateHomeCallResponse();
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    result.Content = data.CreateHomeCall(request);
                    if (result.Content == null)
                        result.Status = StatusQuery.NO;
                    else
                        result.Status = StatusQuery.OK;
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.IncorrectRequest;
                    result.StatusCause = e.Message;
                }
                return result;
            }
            return new CreateHomeCallResponse { Status = StatusQuery.AccessDeniedByLogin };
        }
        //Удалить вызов на дому
        public DeleteHomeCallResponse DeleteHomeCall(string pass, DeleteHomeCallRequest request)
        {
            // Follows the DeleteWait pattern, so a failure to delete comes back as NO and not
            // IncorrectRequest.
            DeleteHomeCallResponse result = new DeleteHomeCallResponse();
            if (Checks.CheckPass(pass))
            {
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    data.DeleteHomeCall(request);
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.NO;
                    result.StatusCause = e.Message;
                    return result;
                }
                result.Status = StatusQuery.OK;
                return result;
            }
            result.Status = StatusQuery.AccessDeniedByLogin;
            return result;
        }
        //Принять запрос на телеконсультацию
        public AcceptTeleconRequestResponse AcceptTeleconRequest(string pass, AcceptTeleconRequestRequest request)
        {
            // Accepting a request returns no Content; the caller learns only OK, NO with the
            // cause, or AccessDeniedByLogin.
            AcceptTeleconRequestResponse result = new AcceptTeleconRequestResponse();
            if (Checks.CheckPass(pass))
            {
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    data.AcceptTeleconRequest(request);
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.NO;
                    result.StatusCause = e.Message;
                    return result;
                }
                result.Status = StatusQuery.OK;
                return result;
            }
            result.Status = StatusQuery.AccessDeniedByLogin;
            return result;
        }
        //Отклонить запрос на телеконсультацию
        public DeclineTeleconRequestResponse DeclineTeleconRequest(string pass, DeclineTeleconRequestRequest request)
        {
            // Mirrors AcceptTeleconRequest with the decline call; the status mapping is the same.
            DeclineTeleconRequestResponse result = new DeclineTeleconRequestResponse();
            if (Checks.CheckPass(pass))
            {
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    data.DeclineTeleconRequest(request);
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.NO;
                    result.StatusCause = e.Message;
                    return result;
                }
                result.Status = StatusQuery.OK;
                return result;
            }
            result.Status = StatusQuery.AccessDeniedByLogin;
            return result;
        }
        /// <summary>
        /// Probes the data layer through its Test call. It reports OK when the call completes, NO
        /// with the exception message when it throws, and AccessDeniedByLogin when the pass fails.
        /// It never carries Content.
        /// </summary>
        public AdapterERServiceResponseTestResult Test(string pass)
        {
            AdapterERServiceResponseTestResult result = new AdapterERServiceResponseTestResult();
            if (Checks.CheckPass(pass))
            {
                try
                {
                    OnlineReceptionOfficeDataAccessLayer data = new OnlineReceptionOfficeDataAccessLayer();
                    data.Test();
                }
                catch (Exception e)
                {
                    result.Status = StatusQuery.NO;
                    result.StatusCause = e.Message;
                    return result;
                }
                result.Status = StatusQuery.OK;
                return result;
            }
            result.Status = StatusQuery.AccessDeniedByLogin;
            return result;
        }

        #endregion
    }

    #region Responses

    /// <summary>
    /// Envelope for operations that return data. The operations in this file return named
    /// subclasses of it, so each data contract takes the subclass name rather than one generated
    /// from the generic argument.
    /// </summary>
    [DataContract(Namespace = "")]
    [Serializable]
    public class AdapterERServiceResponse<T> 
    {
        /// <summary>
        /// Status has no EmitDefaultValue = false, so it is always written, even when it holds the
        /// enum's default value.
        /// </summary>
        [DataMember(Name = "Status", Order = 1)]
        public StatusQuery Status { get; set; }
        [DataMember(Name = "StatusCause", EmitDefaultValue = false, Order = 2)]
        public string StatusCause { get; set; }
        /// <summary>
        /// Left out of the serialized reply when null, which covers the access-denied replies,
        /// exception replies and NO results.
        /// </summary>
        [DataMember(Name = "Content", EmitDefaultValue = false, Order = 3)]
        public T Content { get; set; }
    }

    /// <summary>
    /// Envelope without Content for operations that only report success or failure, and the base of
    /// the Test reply.
    /// </summary>
    [DataContract(Namespace = "")]
    [Serializable]
    public class AdapterERServiceResponse
    {
        [DataMember(Name = "Status", Order = 1)]
        public StatusQuery Status { get; set; }

        /// <summary>
        /// StatusCause has Order 3 and this class has no member with Order 2. Members are ordered
        /// by their Order value, so Status still precedes StatusCause, as in the generic form.
        /// </summary>
        [DataMember(Name = "StatusCause", EmitDefaultValue = false, Order = 3)]
        public string StatusCause { get; set; }

        /// <summary>
        /// Declaring the other constructors removes the implicit parameterless one, so this
        /// constructor is what lets AdapterERServiceResponseTestResult, which declares none, be
        /// created with new.
        /// </summary>
        public AdapterERServiceResponse() { }
        public AdapterERServiceResponse(StatusQuery status)
        {
            Status = status;
        }
        /// <summary>
        /// Used by RefuseAppointment and СreateTimeCardPatient to return an exception message
        /// together with IncorrectRequest.
        /// </summary>
        public AdapterERServiceResponse(StatusQuery status, string statusCause)
        {
            Status = status;
            StatusCause = statusCause;
        }
    }

    /// <summary>
    /// Reply type for Test: inherits Status and StatusCause only.
    /// </summary>
    [DataContract(Namespace = "")]
    public class AdapterERServiceResponseTestResult : AdapterERServiceResponse
    {
    }

    /// <summary>
    /// Reply type for GetLpuInfo, holding a single Lpu record or none.
    /// </summary>
    [DataContract(Namespace = "")]
    public class AdapterERServiceResponseLpuInfo : AdapterERServiceResponse<LpuInfo>
    {

    }


    [DataContract(Namespace = "")]
    public class AdapterERServiceResponseLpuList : AdapterERServiceResponse<List<LpuInfo>>
    {
    }


    [DataContract(Namespace = "")]
    public class AdapterERServiceResponseMedicalStaffInfoList : AdapterERServiceResponse<List<MedicalStaffInfo>>
    {

    }


    /// <summary>
    /// Shared by both schedule operations, with and without caller-supplied dates.
    /// </summary>
    [DataContract(Namespace = "")]
    public class AdapterERServiceResponseScheduleItemInfoList : AdapterERServiceResponse<List<ScheduleItemInfo>>
    {
    
    }


    /// <summary>
    /// Shared by both patient lookups, so a client reads the same shape whichever variant it calls.
    /// </summary>
    [DataContract(Namespace = "")]
    public class AdapterERServiceResponsePatientInfo : AdapterERServiceResponse<PatientInfo> 
    {

    }

    /// <summary>
    /// Shared by GetAppointmentListByPatientLoginData and GetAppointmentsByLpu.
    /// </summary>
    [DataContract(Namespace = "")]
    public class AdapterERServiceResponseAppointmentList : AdapterERServiceResponse <List<AppointmentInfo>> {
    }

    /// <summary>
    /// Reply type for GetAppointmentById, carrying one appointment or, on NO or error, no Content.
    /// </summary>
    [DataContract(Namespace = "")]
    public class AdapterERServiceResponseAppointmentInfo : AdapterERServiceResponse<AppointmentInfo> {

    }

    /// <summary>
    /// Used by CreateNewAppointment, whose Content is the new appointment id as text.
    /// </summary>
    [DataContract(Namespace = "")]
    public class AdapterERServiceResponseString : AdapterERServiceResponse<string> {

    }
    #endregion
}
