/*
 * Declares a WCF REST contract that is served over plain HTTP GET and POST. Every operation shares
 * one base address with an empty path, and only the literal function value in the query string
 * tells one operation from another. pass is the first query variable of every template. Read
 * operations use WebGet and take all input as query strings, while the mutation operations use
 * POST with an XML body that deserializes into a single request object. The contract fixes only
 * routing and message shapes; what each method does belongs to the class that implements it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace BrinoFen
{
    /// <summary>
    /// Without ServiceContract here and OperationContract on each method, WCF exposes nothing; a
    /// method added without OperationContract cannot be reached over HTTP.
    /// </summary>
    [ServiceContract]
    public interface IAdapterERService
    {
        #region ER service methods

        #region Lpu

        /// <summary>
        /// Takes only pass, and the query must also carry function=getlpulist literally, or the
        /// request does not match this template.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=getlpulist")]
        AdapterERServiceResponseLpuList GetLpuList(string pass);

        /// <summary>
        /// The id query value binds to id by name. Like every parameter in this contract it arrives
        /// as a string, so any numeric or format checks must be done by the implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=getlpuinfo&id={id}")]
        AdapterERServiceResponseLpuInfo GetLpuInfo(string pass, string id);

        /// <summary>
        /// Template keys are spelled differently across operations (lpuid here, lpuId in
        /// GetMedicalStaffScheduleByDate), so clients should copy each template's keys exactly
        /// rather than reuse one spelling.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=medicalstafflistbylpuid&lpuid={lpuId}")]
        AdapterERServiceResponseMedicalStaffInfoList MedicalStaffListByLpuId(string pass, string lpuId);

        #endregion

        #region Schedule

        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=getmedicalstaffschedule&lpuid={lpuId}&medicalStaffId={medicalStaffId}")]
        AdapterERServiceResponseScheduleItemInfoList GetMedicalStaffSchedule(string pass, string lpuId, string medicalStaffId);

        /// <summary>
        /// startdatestring and enddatestring bind to startDateString and endDateString because WCF
        /// matches template variables to parameters without regard to case. The contract does not
        /// fix a date format.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=getmedicalstaffschedulebydate&lpuId={lpuId}&medicalStaffId={medicalStaffId}&startdatestring={startdatestring}&enddatestring={enddatestring}")]
        AdapterERServiceResponseScheduleItemInfoList GetMedicalStaffScheduleByDate(string pass, string lpuId, string medicalStaffId, string startDateString, string endDateString);

        #endregion

        #region Appointment

        /// <summary>
        /// Identifies a patient by document number, policy number and birth date taken together.
        /// birthDate is a string, so its format is agreed between the client and the
        /// implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=getpatientbylogindata&documentNumber={documentNumber}&policyNumber={policyNumber}&birthDate={birthDate}")]
        AdapterERServiceResponsePatientInfo GetPatientByLoginData(string pass, string documentNumber, string policyNumber, string birthDate);

        /// <summary>
        /// Binding is by name, not position: lpuId is the second method parameter but appears after
        /// birthDate in the URL. Reordering either side changes nothing as long as the names still
        /// match.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=getpatientbylogindatafromconcretelpu&documentNumber={documentNumber}&policyNumber={policyNumber}&birthDate={birthDate}&lpuId={lpuId}&cardNumber={cardNumber}")]
        AdapterERServiceResponsePatientInfo GetPatientByLoginDataFromConcreteLpu(string pass, string lpuId, string documentNumber, string policyNumber, string birthDate, string cardNumber);

        /// <summary>
        /// showAll is a string rather than a bool, so whatever the client sends reaches the
        /// implementation unparsed.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=getappointmentlistbypatientlogindata&documentNumber={documentNumber}&policyNumber={policyNumber}&birthDate={birthDate}&showAll={showAll}")]
        AdapterERServiceResponseAppointmentList GetAppointmentListByPatientLoginData(string pass, string documentNumber, string policyNumber, string birthDate, string showAll);

        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=getappointmentbyid&appointmentId={appointmentId}")]
        AdapterERServiceResponseAppointmentInfo GetAppointmentById(string pass, string appointmentId);

        /// <summary>
        /// Although this is a GET, every input used to create an appointment travels in the query
        /// string, unlike the POST operations below that take an XML body.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=createnewappointment&scheduleItemId={scheduleItemId}&patientId={patientId}&phone={phone}&email={email}")]
        AdapterERServiceResponseString CreateNewAppointment(string pass, string scheduleItemId, string patientId, string phone, string email);

        /// <summary>
        /// Also a GET, and appointmentId alone identifies the target.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=refuseappointment&appointmentId={appointmentId}")]
        AdapterERServiceResponse RefuseAppointment(string pass, string appointmentId);

        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=createtimecardpatient&documentNumber={documentNumber}&policyNumber={policyNumber}&birthDate={birthDate}&lpuId={lpuId}")]
        AdapterERServiceResponse СreateTimeCardPatient(string pass, string documentNumber, string policyNumber, string birthDate, string lpuId);

        #endregion

        #region Referrals

        /// <summary>
        /// dateStart and dateEnd bound a range and are passed as strings. The same shape (pass,
        /// lpuid, dateStart, dateEnd) recurs in the appointment, wait, home-call, medical-staff and
        /// telecon listings below.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=getreferralsbylpu&lpuid={lpuid}&dateStart={dateStart}&dateEnd={dateEnd}")]
        GetReferralsResponse GetReferralsByLpu(string pass, string lpuid, string dateStart, string dateEnd);

        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=getreferral&id={id}")]
        GetReferralResponse GetReferral(string pass, string id);

        #endregion

        #region Appointments

        /// <summary>
        /// Returns the same AdapterERServiceResponseAppointmentList as
        /// GetAppointmentListByPatientLoginData; one selects by lpuid and dates, the other by
        /// patient login data.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=getappointmentsbylpu&lpuid={lpuid}&dateStart={dateStart}&dateEnd={dateEnd}")]
        AdapterERServiceResponseAppointmentList GetAppointmentsByLpu(string pass, string lpuid, string dateStart, string dateEnd);

        #endregion

        #region Waits

        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=getwaitsbylpu&lpuid={lpuid}&dateStart={dateStart}&dateEnd={dateEnd}")]
        GetWaitsByLpuResponse GetWaitsByLpu(string pass, string lpuid, string dateStart, string dateEnd);

        #endregion

        #region Homecalls

        /// <summary>
        /// Unlike the other lpuid listings, this one takes no date range.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=gettimetablehomecall&lpuid={lpuid}")]
        GetTimeTableHomeCallResponse GetTimeTableHomeCall(string pass, string lpuid);

        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=gethomecallsbylpul&lpuid={lpuid}&dateStart={dateStart}&dateEnd={dateEnd}")]
        GetHomeCallsByLpuResponse GetHomeCallsByLpu(string pass, string lpuid, string dateStart, string dateEnd);

        #endregion

        #region Medicalstaffs

        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=gethomemedicalstaffs&lpuid={lpuid}&dateStart={dateStart}&dateEnd={dateEnd}")]
        GetHomeMedicalStaffsResponse GetHomeMedicalStaffs(string pass, string lpuid, string dateStart, string dateEnd);

        #endregion

        #region Telecons

        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=getteleconrequestsbylpu&lpuid={lpuid}&dateStart={dateStart}&dateEnd={dateEnd}")]
        GetTeleconRequestsByLpuResponse GetTeleconRequestsByLpu(string pass, string lpuid, string dateStart, string dateEnd);

        #endregion
        #endregion

        #region ER mutation methods

        #region Referrals

        /// <summary>
        /// With the Bare body style, the whole XML body is the serialized CreateReferralRequest
        /// with no wrapper element, while pass stays in the query string. WCF allows only one body
        /// parameter under Bare, which is why each POST here takes exactly one request object.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "?pass={pass}&function=createreferral")]
        CreateReferralResponse CreateReferral(string pass, CreateReferralRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "?pass={pass}&function=declinereferral")]
        DeclineReferralResponse DeclineReferral(string pass, DeclineReferralRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "?pass={pass}&function=distributereferral")]
        DistributeReferralResponse DistributeReferral(string pass, DistributeReferralRequest request);

        #endregion

        #region Waits

        /// <summary>
        /// Follows the same POST pattern as the referral methods: one request object in the body, a
        /// matching response type out, and the operation chosen by function=createwait.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "?pass={pass}&function=createwait")]
        CreateWaitResponse CreateWait(string pass, CreateWaitRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "?pass={pass}&function=deletewait")]
        DeleteWaitResponse DeleteWait(string pass, DeleteWaitRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "?pass={pass}&function=activatewait")]
        ActivateWaitResponse ActivateWait(string pass, ActivateWaitRequest request);

        #endregion

        #region Homecalls

        /// <summary>
        /// Same POST pattern; the literal createhomecall and deletehomecall values are all that
        /// separate these two templates.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "?pass={pass}&function=createhomecall")]
        CreateHomeCallResponse CreateHomeCall(string pass, CreateHomeCallRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "?pass={pass}&function=deletehomecall")]
        DeleteHomeCallResponse DeleteHomeCall(string pass, DeleteHomeCallRequest request);

        #endregion

        #region Telecons

        /// <summary>
        /// Accept and decline share one POST shape and differ only in the function literal and
        /// their request types.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "?pass={pass}&function=acceptteleconrequest")]
        AcceptTeleconRequestResponse AcceptTeleconRequest(string pass, AcceptTeleconRequestRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "?pass={pass}&function=declineteleconrequest")]
        DeclineTeleconRequestResponse DeclineTeleconRequest(string pass, DeclineTeleconRequestRequest request);

        #endregion

        #endregion
        #region ER Test

        /// <summary>
        /// Takes nothing but pass together with function=test.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "?pass={pass}&function=test")]
        AdapterERServiceResponseTestResult Test(string pass);

        #endregion
    }
}
