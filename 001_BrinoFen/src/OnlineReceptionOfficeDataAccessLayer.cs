/*
 * Reads and writes the data of an online reception office in a SQL Server database through stored
 * procedures. The data covers medical organizations, doctors and their schedules, patient lookup,
 * appointments, referrals, waits, home calls and teleconsultation requests. Most public methods
 * follow one pattern: log the call, open a fresh SqlConnection on the static connection string,
 * build a stored-procedure command through CreateCommand, add parameters, then map reader rows
 * into model objects or run a non-query. The constructor fills the connection string, so an
 * instance must be constructed before any query runs. Private mappers shared by several methods
 * turn appointment, referral, patient and linked-appointment rows into objects, so the procedures
 * feeding one mapper must return the same column names.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Configuration;
using LorneTra.GeneralScope.DB;
using LorneTra.GeneralScope;
using System.Data;
using System.Linq;

namespace BrinoFen
{
    /// <summary>
    /// Keeps no connection open between calls: each public method opens its own connection and
    /// disposes it in a using block before returning. Within each try block, a SqlException is
    /// logged and rethrown as a plain Exception. That Exception keeps only the message, so callers
    /// cannot catch SqlException or read its error number, except where CreateAppointment maps the
    /// codes itself. Exceptions of other types, such as a FormatException from Convert.ToInt64,
    /// pass through unwrapped and unlogged.
    /// </summary>
    public class OnlineReceptionOfficeDataAccessLayer
    {
        public int _commandTimeout;
        /// <summary>
        /// Static, so every instance shares one value, and each constructor call overwrites it with
        /// a fresh read of the configuration. Before the first instance is built it is null, and
        /// connections created from it cannot open.
        /// </summary>
        private static string _mainDBConnectionString;
        /// <summary>
        /// Static and shared by all instances. Each public method writes an Info entry on entry,
        /// and most write an Error entry with the SQL message before rethrowing.
        /// </summary>
        public static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(AdapterERService));
        public OnlineReceptionOfficeDataAccessLayer()
        {
             // ConnectionStrings["MainDB"] yields null when the configuration has no such entry,
             // so reading ConnectionString then throws a NullReferenceException from the
             // constructor itself.
             _mainDBConnectionString = ConfigurationManager.ConnectionStrings["MainDB"].ConnectionString;
        }

        /// <summary>
        /// Static, so the static helpers and every instance method read the same value, namely
        /// whatever the most recent constructor stored.
        /// </summary>
        protected  static string GetMainDBConnectionString()
        {
            return  _mainDBConnectionString;
        }
        /// <summary>
        /// Builds the command but does not open the connection. Callers must call Open before
        /// ExecuteReader or ExecuteNonQuery. Some call it before adding parameters and some after,
        /// and either order works because parameters are only sent at execution.
        /// </summary>
        protected static SqlCommand CreateCommand(SqlConnection connection, string storageProcedureName)
        {
            Guard.IsNotNull(connection, "connection");
            Guard.IsNotNull(storageProcedureName, "storageProcedureName");

            SqlCommand command = connection.CreateCommand();
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = storageProcedureName;
            // The timeout is fixed at 300 seconds, five minutes, for every command built here.
            // This replaces the SqlCommand default of 30 seconds, so slow procedures run longer
            // before a SqlException is raised.
            command.CommandTimeout = 300;

            return command;
        }
        /// <summary>
        /// Runs the organization-list procedure with the allowed date window and maps each row to
        /// one LpuInfo. The dates go to the procedure unchanged, so any filtering by them happens
        /// on the database side.
        /// </summary>
        public List<LpuInfo> GetLpuList(DateTime minAllowedDate, DateTime maxAllowedDate)
        {
            _log.Info("[Get lpu list]");

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetLpuList"))
                    {
                        conn.Open();
                        cmd.Parameters.AddWithValue("@minDate", minAllowedDate);
                        cmd.Parameters.AddWithValue("@maxDate", maxAllowedDate);

                        // A single forward-only pass. Every row becomes one list entry, so
                        // duplicate rows from the procedure produce duplicate LpuInfo objects.
                        SqlDataReader reader = cmd.ExecuteReader();
                        List<LpuInfo> lpuInfo = new List<LpuInfo>();

                        while (reader.Read())
                        {
                            // Id and Code both come from LpuCode, and FullName and ShortName both
                            // come from LpuName. For the label, a zero HasSchedule wins over
                            // NoInternet, and only NoInternet equal to 1 sets NoInternetTalons.
                            lpuInfo.Add(new LpuInfo
                            {
                                Id = reader.GetValueOrDefault<int>("LpuCode"),
                                Code = reader.GetValueOrDefault<int>("LpuCode"),
                                ParentLpuId = reader.GetValueOrDefault<int>("ParentLpuCode"),
                                FullName = reader.GetValueOrDefault<string>("LpuName"),
                                ShortName = reader.GetValueOrDefault<string>("LpuName"),
                                LpuAddress = reader.GetValueOrDefault<string>("Address"),
                                Okato       = reader.GetValueOrDefault<string>("Okato"),
                                ContactInfo = reader.GetValueOrDefault<string>("Contacts"),
                                Kind = (LpuInfo.LpuKind)reader.GetValueOrDefault<int>("LpuKind"),
                                Label =  reader.GetValueOrDefault<int>("HasSchedule") == 0
                                        ? LpuInfo.LpuLabels.NoStaffAvailableForVisit
                                        : reader.GetValueOrDefault<int>("NoInternet") == 1 ? LpuInfo.LpuLabels.NoInternetTalons
                                              : LpuInfo.LpuLabels.Normal,
                                IsCreateAmbCard = reader.GetValueOrDefault<byte>("IsCreateAmbCard") == 1 ? LpuInfo.CreateTimeCard.Normal : LpuInfo.CreateTimeCard.NotAvailable
                            });
                        }

                        // When the procedure returns no rows the result is an empty list, not
                        // null.
                        return lpuInfo;
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get lpu list].Error: {0}", ex.Message);
                // The new Exception carries only ex.Message. The SqlException type, its error
                // number and its stack trace are not passed on, and only the message is logged.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Looks up one organization by code and returns null when the procedure yields no row. Id
        /// and Code are taken from the argument, not from the row. ParentLpuId and Label are left
        /// at their defaults, unlike the objects built by GetLpuList.
        /// </summary>
        public LpuInfo GetLpuInfoByCode(int lpuCode)
        {
            _log.Info("[Get lpu info by code]");
            _log.InfoFormat("lpuCode: {0}", lpuCode);
            

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetLpuByCode"))
                    {
                        conn.Open();
                        cmd.Parameters.AddWithValue("@lpuCode", lpuCode);

                        SqlDataReader reader = cmd.ExecuteReader();
                        // Only the first row is used. Any further rows the procedure returns are
                        // ignored.
                        if (reader.Read())
                        {
                            LpuInfo lpuInfo = new LpuInfo
                            {
                                Id = lpuCode,
                                Code = lpuCode,
                                FullName = reader.GetValueOrDefault<string>("LpuName"),
                                ShortName = reader.GetValueOrDefault<string>("LpuName"),
                                Okato = reader.GetValueOrDefault<string>("Okato"),
                                LpuAddress = reader.GetValueOrDefault<string>("Address"),
                                ContactInfo = reader.GetValueOrDefault<string>("Contacts"),
                                Kind = (LpuInfo.LpuKind)reader.GetValueOrDefault<int>("LpuKind"),
                                IsCreateAmbCard = reader.GetValueOrDefault<byte>("IsCreateAmbCard") == 1
                                ? LpuInfo.CreateTimeCard.Normal
                                : LpuInfo.CreateTimeCard.NotAvailable

                            };

                            return lpuInfo;
                        }
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get lpu info by code].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }

            // Reached only when the reader had no row, because the success path returns inside the
            // using blocks.
            return null;
        }

        /// <summary>
        /// Loads the doctors of one organization from two result sets. The first gives one
        /// MedicalStaffInfo per row. The second gives area rows that are attached to those doctors
        /// by code. The schedule-period bounds come from Constants, so every call sends the same
        /// window.
        /// </summary>
        public List<MedicalStaffInfo> GetDoctorsList(int lpuCode)
        {
            _log.Info("[Get doctors list]");
            _log.InfoFormat("lpuCode: {0}", lpuCode);

            try
            {
                List<MedicalStaffInfo> doctorsList = new List<MedicalStaffInfo>();
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetDoctorsList"))
                    {
                        conn.Open();
                        cmd.Parameters.AddWithValue("@lpuCode", lpuCode);
                        cmd.Parameters.AddWithValue("@minSchedulePeriod", Constants.MinPeriod);
                        cmd.Parameters.AddWithValue("@maxSchedulePeriod", Constants.MaxPeriod);

                        SqlDataReader reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            // Each doctor gets a single-entry specialization list built from
                            // PostCode and PostName, and a partial LpuInfo with only ids and
                            // names. PostCode is read as int and stored as its decimal string, so
                            // 42 becomes "42".
                            var mst = new MedicalStaffInfo()
                            {
                                Code = reader.GetValueOrDefault<string>("Code"),
                                FirstName = reader.GetValueOrDefault<string>("FirstName"),
                                LastName = reader.GetValueOrDefault<string>("LastName"),
                                MiddleName = reader.GetValueOrDefault<string>("MiddleName"),
                                SpecializationList = new List<SpecializationInfo> 
                                {
                                    new SpecializationInfo
                                    {
                                        Code = reader.GetValueOrDefault<int>("PostCode").ToString(),
                                        Value = reader.GetValueOrDefault<string>("PostName")
                                    }
                                },
                                Lpu = new LpuInfo 
                                { 
                                    Id = reader.GetValueOrDefault<int>("LpuCode"),
                                    Code= reader.GetValueOrDefault<int>("LpuCode"),
                                    FullName = reader.GetValueOrDefault<string>("LpuName"),
                                    ShortName = reader.GetValueOrDefault<string>("LpuName")
                                },
                                TalonType = (MedicalStaffInfo.TalonTypes)reader.GetValueOrDefault<int>("TalonTypes"),
                                ScheduleAge = (ScheduleAge)reader.GetValueOrDefault<int>("ScheduleAge"),
                                PaidType = (MedicalStaffInfo.TalonPaidTypes)reader.GetValueOrDefault<int>("TalonPaidStatus")
                            };

                            doctorsList.Add(mst);
                        }

                        // The area rows arrive as a second result set, so the doctor list must be
                        // complete before any area is matched. When the procedure returns only one
                        // result set, every doctor keeps Areas null.
                        if (reader.NextResult())
                        {
                            while (reader.Read())
                            {
                                AreaInfo ai = new AreaInfo()
                                {
                                    Name = reader.GetValueOrDefault<string>("AreaName")
                                };
                                var docCode = reader.GetValueOrDefault<string>("DoctorsCode");
                                // Find returns the first doctor whose Code equals DoctorsCode, so
                                // with duplicate codes only the first gets the area. Example:
                                // doctors "A1" and "B2" plus area rows (Central, A1), (North, A1)
                                // and (East, C3) give A1 the areas Central and North. B2 keeps
                                // null, and East is dropped because no doctor has code C3.
                                var mst = doctorsList.Find(d => d.Code == docCode);
                                if (mst != null)
                                {
                                    // The list is created on the first matching area, so a doctor
                                    // with no area rows keeps Areas null rather than an empty
                                    // list.
                                    if (mst.Areas == null)
                                        mst.Areas = new List<AreaInfo>();
                                    mst.Areas.Add(ai);
                                }
                            }
                        }
                    }
                }
                return doctorsList;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get doctors list].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns the slots of one doctor in one organization between two times. The doctor is
        /// loaded once through GetDoctor, and that single object is set as Staff on every slot.
        /// Because the GetDoctor call sits inside this method's try block, its SqlExceptions are
        /// logged and rewrapped here as well.
        /// </summary>
        public List<ScheduleItemInfo> GetDoctorsSchedule(string doctorsCode, int lpuCode, DateTime fromTime, DateTime toTime)
        {
            _log.Info("[Get doctor's schedule]");
            _log.InfoFormat("doctorCode: {0}, lpuCode: {1}", doctorsCode, lpuCode);
            
            try
            {
                List<ScheduleItemInfo> scheduleList = new List<ScheduleItemInfo>();

                // Runs on its own connection before the schedule query opens. When GetDoctor finds
                // no row, ms is null and every slot gets a null Staff.
                MedicalStaffInfo ms = GetDoctor(doctorsCode);

                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetDoctorsSchedule"))
                    {
                        cmd.Parameters.AddWithValue("@doctorsCode", doctorsCode);
                        cmd.Parameters.AddWithValue("@lpuCode", lpuCode);
                        cmd.Parameters.AddWithValue("@timeBegin", fromTime);
                        cmd.Parameters.AddWithValue("@timeEnd", toTime);

                        conn.Open();
                        SqlDataReader reader = cmd.ExecuteReader();
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                var scheduleInfo = new ScheduleItemInfo();
                                var mitatoId = new MitatoId();
                                // The direct casts unbox the column values. They throw
                                // InvalidCastException when the column is NULL or comes back as a
                                // different type, for example an int where long is expected. These
                                // exceptions are not SqlExceptions, so they leave the method
                                // unlogged.
                                mitatoId.Counter = (long)reader["Counter"];
                                mitatoId.LpuIn = (int)reader["LpuIn"];
                                // A slot id is the string form of the Counter and LpuIn pair.
                                // CreateAppointment later receives the same pair back as a
                                // MitatoId.
                                scheduleInfo.Id = mitatoId.ToString();
                                scheduleInfo.BeginTime = (DateTime)reader["TimeBegin"];
                                scheduleInfo.EndTime = (DateTime)reader["TimeEnd"];
                                scheduleInfo.CanSignIn = (bool)reader["CanSingIn"];
                                // IsPaid maps the database bit to an int: false gives 0 and true
                                // gives 1.
                                scheduleInfo.IsPaid = (bool)reader["IsPaid"] == false ? 0 : ((bool)reader["IsPaid"] == true? 1 : 2);
                                scheduleInfo.RoomNumber = reader.GetValueOrDefault<string>("RoomNumber");

                                // An appointment summary is attached only when PersonCounter is
                                // nonzero. The value is cast from long to int and written to both
                                // PatientId and PatientVersionId, so PersonCounter 42 gives 42 in
                                // each.
                                if ((int)reader.GetValueOrDefault<long>("PersonCounter") != 0
                                    || (int)reader.GetValueOrDefault<long>("PersonCounter") != 0)
                                {
                                    scheduleInfo.AssignedAppointment = new AppointmentShortInfo()
                                    {
                                        PatientId = (int)reader.GetValueOrDefault<long>("PersonCounter"),
                                        PatientVersionId = (int)reader.GetValueOrDefault<long>("PersonCounter")
                                    };
                                }

                                // Unboxing into an enum only works when the boxed value has the
                                // enum's underlying type. A column of another integer width throws
                                // InvalidCastException.
                                scheduleInfo.AvailabilityStatus = (AvailabilityStatus)reader["AvailabilityStatus"];
                                scheduleInfo.Age = (ScheduleAge)reader.GetValueOrDefault<byte>("ScheduleAge");
                                // The same MedicalStaffInfo instance is shared by all slots, so
                                // changing Staff on one slot shows on all of them.
                                scheduleInfo.Staff = ms;
                                scheduleInfo.RegisteredAt = reader.GetValueOrDefault<DateTime>("RegisteredAt");

                                scheduleList.Add(scheduleInfo);
                            }
                        }
                    }
                }

                return scheduleList;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get doctor's schedule].Error: {0}, Stack: {1}", ex.Message, ex.StackTrace);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Loads one doctor by code, or returns null when no row comes back. This method has no try
        /// block, so a SqlException from a direct call reaches the caller unlogged and unwrapped.
        /// Unlike GetDoctorsList, it fills SpecCode and a single Area from the row.
        /// </summary>
        public MedicalStaffInfo GetDoctor(string code)
        {
            _log.Info("[Get doctor]");
            _log.InfoFormat("doctorCode:{0}", code);
            
            MedicalStaffInfo mst = null;
            using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
            {
                using (SqlCommand cmd = CreateCommand(conn, "oc_GetDoctorByCode"))
                {
                    conn.Open();
                    cmd.Parameters.AddWithValue("@doctorsCode", code);
                    SqlDataReader reader = cmd.ExecuteReader();

                    if (reader != null && reader.Read())
                    {
                        mst = new MedicalStaffInfo()
                        {
                            Code = reader.GetValueOrDefault<string>("Code"),
                            FirstName = reader.GetValueOrDefault<string>("FirstName"),
                            LastName = reader.GetValueOrDefault<string>("LastName"),
                            MiddleName = reader.GetValueOrDefault<string>("MiddleName"),
                            SpecializationList = new List<SpecializationInfo>
                                            {
                                                new SpecializationInfo
                                                {
                                                    Code = reader.GetValueOrDefault<int>("PostCode").ToString(),
                                                    Value = reader.GetValueOrDefault<string>("PostName"),
                                                    SpecCode = reader.GetValueOrDefault<int>("SpecCode")
                                                }
                                            },
                            Lpu = new LpuInfo
                            {
                                Id = reader.GetValueOrDefault<int>("LpuCode"),
                                Code = reader.GetValueOrDefault<int>("LpuCode"),
                                ShortName = reader.GetValueOrDefault<string>("LpuName"),
                                FullName = reader.GetValueOrDefault<string>("LpuName")
                            },
                            Area = new AreaInfo
                            {
                                Name = reader.GetValueOrDefault<string>("AreaName"),
                            }
                        };
                    }
                }
            }

            return mst;
        }

        /// <summary>
        /// Finds a patient by birth date plus either a card number or a document and policy pair.
        /// It returns null when no row matches. The first row supplies the personal data, and every
        /// row contributes one organization to LpuListAvailable. When a specific organization is
        /// requested, more than one matching row yields the not-found patient instead.
        /// </summary>
        public PatientInfo CheckPerson(int lpuCode, string documentNumber, string policyNumber, DateTime birthDate, string cardNumber)
        {
            _log.Info("[Check person]");
            _log.InfoFormat("documentNumber: {0}, policyNumber: {1}, birthDate:{2}, lpuCode:{3}", documentNumber, policyNumber, birthDate, lpuCode);
            
            try
            {
                PatientInfo person;
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_CheckPerson"))
                    {
                        conn.Open();
                        cmd.Parameters.AddWithValue("lpuCode", lpuCode);
                        // Only the date part is sent, so a birth date of 17 May 1980 14:30 is
                        // passed as 17 May 1980 00:00. The time of day therefore cannot affect the
                        // match.
                        cmd.Parameters.AddWithValue("personBirthDate", birthDate.Date);
                        // A non-empty card number takes precedence. In that case the document and
                        // policy parameters are not sent at all, and the procedure must accept
                        // them as absent.
                        if (string.IsNullOrEmpty(cardNumber))
                        {
                            // Convert.ToInt64 throws FormatException for non-numeric text and
                            // OverflowException above the long range. Neither is caught by the
                            // SqlException handler. A null string converts to 0.
                            cmd.Parameters.AddWithValue("documentNumber", Convert.ToInt64(documentNumber));
                            cmd.Parameters.AddWithValue("policyNumber", policyNumber);
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue("cardNumber", cardNumber);
                        }

                        SqlDataReader reader = cmd.ExecuteReader();
                        // No matching person gives null, which is distinct from the not-found
                        // patient returned further down.
                        if (!reader.Read())
                            return null;

                        // The patient id is the string form of the Counter and LpuIn pair, the
                        // same form CreateAppointment takes back as personId.
                        var mitatoId = new MitatoId();
                        mitatoId.Counter = reader.GetValueOrDefault<long>("Counter");
                        mitatoId.LpuIn = reader.GetValueOrDefault<int>("LpuIn");

                        person = new PatientInfo();
                        person.Id = mitatoId.ToString();
                        var lpuKind = (LpuInfo.LpuKind)reader.GetValueOrDefault<int>("LpuKind");
                        person.BirthDate = reader.GetValueOrDefault<DateTime>("PersonBirthDate");
                        person.FirstName = reader.GetValueOrDefault<string>("FirstName");
                        person.LastName = reader.GetValueOrDefault<string>("LastName");
                        person.MiddleName = reader.GetValueOrDefault<string>("MiddleName");
                        person.Document = new DocumentInfo
                        {
                            Number = reader.GetValueOrDefault<long>("DocumentNumber").ToString(),
                            Series = reader.GetValueOrDefault<string>("DocumentSeries"),
                            SeriesNumber = reader.GetValueOrDefault<byte>("DocumentSeriesNumber")
                        };
                        person.Policy = new PolicyInfo
                        {
                            Number = reader.GetValueOrDefault<string>("PolicyNumber"),
                            Series = reader.GetValueOrDefault<string>("PolicySeries")
                        };
                        person.Lpu = new LpuInfo
                        {
                            Id = reader.GetValueOrDefault<int>("BaseLpuCode"),
                            Code = reader.GetValueOrDefault<int>("BaseLpuCode"),
                            FullName = reader.GetValueOrDefault<string>("BaseLpuName"),
                            ShortName = reader.GetValueOrDefault<string>("BaseLpuName")
                        };

                        person.Area = new AreaInfo
                        {
                            Name = reader.GetValueOrDefault<string>("AreaName")
                        };
                        // Only Surrogate equal to 1 marks the patient with RecordBan. Every other
                        // value, including 0, gives Normal.
                        person.Status = new Status
                        {
                            Code = reader.GetValueOrDefault<byte>("Surrogate") == 1
                                                ? PatientInfo.StateBan.RecordBan
                                                : PatientInfo.StateBan.Normal
                        };

                        person.LpuListAvailable = new List<Lpu>();
                        // A do-while loop is used because the first row was already read above.
                        // That row must become the first entry, and reader.Read() at the bottom
                        // moves to the next one.
                        do
                        {
                            // With a positive lpuCode, a second row means the person matched in
                            // more than one place. Example: lpuCode 5 and two rows. The first pass
                            // adds one Lpu, and on the second pass Count is 1, so the not-found
                            // patient is returned. With lpuCode 0 or below, all rows are
                            // collected.
                            if (lpuCode > 0 && person.LpuListAvailable.Count > 0)
                                return PatientInfo.GetNotFoundPatient();

                            person.LpuListAvailable.Add(new Lpu
                            {
                                Id = reader.GetValueOrDefault<int>("LpuCode"),
                                Code = reader.GetValueOrDefault<int>("LpuCode"),
                                FullName = reader.GetValueOrDefault<string>("LpuName"),
                                ShortName = reader.GetValueOrDefault<string>("LpuName"),
                                Kind = (LpuInfo.LpuKind)reader.GetValueOrDefault<int>("LpuKind"),

                            });
                        } while (reader.Read());

                    }
                }

                return person;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Check person].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Books a schedule slot for a patient through one procedure call. The new appointment id
        /// comes back in two output parameters. Database error codes 1010 to 1019 become
        /// user-facing messages explaining why the booking failed, and any other code becomes a
        /// generic failure message.
        /// </summary>
        public AppointmentInfo CreateAppointment(MitatoId scheduleId, MitatoId personId, string email, string phone, LocationType location, int childrenAgeUntil)
        {
            _log.InfoFormat("[Create new appointment]: schCounter = {0},schLpuIn = {1},fioCounter = {2},fioLpuIn = {3},location = {4},childrenAgeUntil = {5}", 
                scheduleId.Counter, scheduleId.LpuIn, personId.Counter, personId.LpuIn, location, childrenAgeUntil);

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_CreateAppointment"))
                    {
                        cmd.Parameters.AddWithValue("schCounter", scheduleId.Counter);
                        cmd.Parameters.AddWithValue("schLpuIn", scheduleId.LpuIn);
                        cmd.Parameters.AddWithValue("fioCounter", personId.Counter);
                        cmd.Parameters.AddWithValue("fioLpuIn", personId.LpuIn);
                        cmd.Parameters.AddWithValue("mail", email);
                        cmd.Parameters.AddWithValue("phone", phone);
                        cmd.Parameters.AddWithValue("location", (int)location);
                        cmd.Parameters.AddWithValue("childrenAge", childrenAgeUntil);

                        // An output parameter needs its SqlDbType set explicitly, since no value
                        // is supplied to infer it from. BigInt matches the long read back into
                        // Counter.
                        var counterParameter = new SqlParameter()
                        {
                            ParameterName = "counter",
                            SqlDbType = SqlDbType.BigInt,
                            Direction = ParameterDirection.Output
                        };

                        cmd.Parameters.Add(counterParameter);

                        var lpuInParameter = new SqlParameter()
                        {
                            ParameterName = "lpuIn",
                            SqlDbType = SqlDbType.Int,
                            Direction = ParameterDirection.Output
                        };

                        cmd.Parameters.Add(lpuInParameter);

                        conn.Open();
                        // Output parameter values are only filled once execution finishes, so they
                        // are read after this call.
                        cmd.ExecuteNonQuery();

                        var mitatoId = new MitatoId();
                        // Direct casts from the output values throw InvalidCastException if the
                        // procedure leaves them NULL. That exception is outside the SqlException
                        // handler.
                        mitatoId.Counter = (long)counterParameter.Value;
                        mitatoId.LpuIn = (int)lpuInParameter.Value;

                        // The returned object carries only ids: the new appointment id and the ids
                        // that were passed in. Callers needing times, doctor or state must load it
                        // again, for example with GetAppointmentFullInfo.
                        AppointmentInfo appInfo = new AppointmentInfo()
                        {
                            Id = mitatoId.ToString(),
                            Patient = new PatientInfo()
                            {
                                Id = personId.ToString()
                            },
                            ScheduleInfo = new ScheduleItemInfo()
                            {
                                Id = scheduleId.ToString()
                            }
                        };

                        return appInfo;
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Create new appointment].Error: {0}", ex.Message);
                // DataBaseError derives a Code from the SqlException. The switch below turns that
                // code into the message the user sees, and the raw SQL message appears only in the
                // log.
                DataBaseError error = new DataBaseError(ex);
                // Codes 1010 to 1019 each get their own Russian message. These cover an occupied
                // or unavailable time, a repeated login, a duplicate or overlapping booking, an
                // area the doctor does not serve, and age-group mismatches. Each message starts
                // with the same booking-refused prefix.
                switch (error.Code)
                {
                    case 1010: throw new Exception("Вы не можете совершить бронирование талона по следующей причине: данное время уже занято, выберите другое время.");
                    case 1011: throw new Exception("Вы не можете совершить бронирование талона по следующей причине: повторите вход в систему.");
                    case 1012: throw new Exception("Вы не можете совершить бронирование талона по следующей причине: выбранное время недоступно для записи.");
                    case 1013: throw new Exception("Вы не можете совершить бронирование талона по следующей причине: вы уже записаны к выбранному врачу в этот же день.");
                    case 1014: throw new Exception("Вы не можете совершить бронирование талона по следующей причине: у Вас уже есть талон, время которого накладывается на выбранное.");
                    case 1015: throw new Exception("Вы не можете совершить бронирование талона по следующей причине: у Вас уже выписан талон на указанную дату к другому врачу такой же специальности.");
                    case 1016: throw new Exception("Вы не можете совершить бронирование талона по следующей причине: выбранный специалист не обслуживает Ваш участок.");
                    case 1017: throw new Exception("Вы не можете совершить бронирование талона по следующей причине: Вы не можете записаться на время приема для детей.");
                    case 1018: throw new Exception("Вы не можете совершить бронирование талона по следующей причине: Вы не можете записаться на время приема для взрослых.");
                    case 1019: throw new Exception("Вы не можете совершить бронирование талона по следующей причине: Талон недоступен для бронирования.");
                    // Any other code, including ordinary SQL errors, gets a generic message that
                    // the booking could not be made.
                    default: throw new Exception("Не удалось совершить бронирование талона.");
                }
            }
        }

        /// <summary>
        /// Cancels an appointment identified by its Counter and LpuIn pair. Nothing is returned, so
        /// success means only that the procedure raised no SQL error.
        /// </summary>
        public void RefuseAppointment(MitatoId id)
        {
            _log.Info("[Refuse appointment]");
            _log.InfoFormat("appointmantId={0}", id.ToString());
            
            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_RefuseAppointment"))
                    {
                        cmd.Parameters.AddWithValue("counter", id.Counter);
                        cmd.Parameters.AddWithValue("lpuIn", id.LpuIn);

                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Refuse appointment].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Lists the appointments of the person matching birth date, document number and policy
        /// number. showAll is passed to the procedure as is. Rows are mapped by
        /// GetAppointmentFromReader, so this procedure must return the columns that mapper reads.
        /// </summary>
        public List<AppointmentInfo> GetAppointmentsListByLoginData(string documentNumber, string policyNumber, DateTime birthDate, bool showAll)
        {
            _log.Info("[Get appointments list]");
            _log.InfoFormat("documentNumber: {0}, policyNumber: {1}, birthDate:{2}, showAll:{3}", documentNumber, policyNumber, birthDate, showAll);
            
            try
            {
                List<AppointmentInfo> appointmentsList = new List<AppointmentInfo>();
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetAppointmentsListByLoginData"))
                    {
                        cmd.Parameters.AddWithValue("@personBirthDate", birthDate);
                        // The document number is sent as a bigint, so text such as leading zeros
                        // is lost. For example, "00123" is sent as 123. Non-numeric text throws
                        // FormatException before the query runs.
                        cmd.Parameters.AddWithValue("@documentNumber", Convert.ToInt64(documentNumber));
                        cmd.Parameters.AddWithValue("@policyNumber", policyNumber);
                        cmd.Parameters.AddWithValue("@showAll", showAll);

                        conn.Open();
                        SqlDataReader reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            // Each row is mapped independently, with no deduplication across rows.
                            AppointmentInfo appointmentInfo = GetAppointmentFromReader(reader);
                            appointmentsList.Add(appointmentInfo);
                        }
                    }
                }
                return appointmentsList;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get appointments list].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Loads one appointment with its slot, patient, doctor and organization from a single row,
        /// or returns null when the procedure finds nothing. The returned Id is the argument's
        /// string form, not a value read from the row.
        /// </summary>
        public AppointmentInfo GetAppointmentFullInfo(MitatoId appointmentId)
        {
            _log.Info(string.Format("[Get appointment full info] appointmentId={0}", appointmentId));
            
            try
            {
                var appointmentInfo = new AppointmentInfo();
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetAppointmentFullInfo"))
                    {
                        conn.Open();
                        cmd.Parameters.AddWithValue("counter", appointmentId.Counter);
                        cmd.Parameters.AddWithValue("lpuIn", appointmentId.LpuIn);
                        
                        SqlDataReader reader = cmd.ExecuteReader();
                        if (!reader.Read())
                            return null;

                        // Replaces the instance created before the query. On the no-row path the
                        // method returns null instead, so the earlier instance is never returned.
                        appointmentInfo = new AppointmentInfo();
                        appointmentInfo.Id = appointmentId.ToString();
                        appointmentInfo.State = (AppointmentInfo.AppointmentState)reader.GetValueOrDefault<int>("State");

                        appointmentInfo.CreationDate = reader.GetValueOrDefault<DateTime>("CreatedDate");
                        appointmentInfo.Email = reader.GetValueOrDefault<string>("Email");
                        appointmentInfo.Phone = reader.GetValueOrDefault<string>("Phone");

                        // The slot id columns are cast directly and throw InvalidCastException
                        // when NULL. The patient id columns just below are read through
                        // GetValueOrDefault instead.
                        var schMitatoId = new MitatoId { Counter = (long)reader["SchCounter"], LpuIn = (int)reader["SchLpuIn"] };
                        // Only the start time, room and paid flag are filled for the slot here.
                        // EndTime and Staff stay unset on ScheduleInfo, and the doctor goes on
                        // appointmentInfo.Staff instead.
                        appointmentInfo.ScheduleInfo = new ScheduleItemInfo
                        {
                            Id = schMitatoId.ToString(),
                            BeginTime = reader.GetValueOrDefault<DateTime>("VisitStartTime"),
                            RoomNumber = reader.GetValueOrDefault<string>("VisitRoomNumber"),
                            IsPaid = (bool)reader["IsPaid"] == false ? 0 : ((bool)reader["IsPaid"] == true ? 1 : 2)
                        };

                        var prsMitatoId = new MitatoId
                        {
                            Counter = reader.GetValueOrDefault<long>("PersonCounter"),
                            LpuIn = reader.GetValueOrDefault<int>("PersonLpuIn")
                        };

                        appointmentInfo.Patient = new PatientInfo
                        {
                            BirthDate = reader.GetValueOrDefault<DateTime>("PersonBirthDate"),
                            FirstName = reader.GetValueOrDefault<string>("PersonFirstName"),
                            LastName = reader.GetValueOrDefault<string>("PersonLastName"),
                            MiddleName = reader.GetValueOrDefault<string>("PersonMiddleName"),
                            Document = new DocumentInfo
                            {
                                Series = reader.GetValueOrDefault<string>("DocumentSeries"),
                                Number = reader.GetValueOrDefault<long>("DocumentNumber").ToString()
                            },
                            Policy = new PolicyInfo
                            {
                                Number = reader.GetValueOrDefault<string>("PersonPolicyNumber"),
                                Series = reader.GetValueOrDefault<string>("PersonPolicySeries")
                            },
                            Id = prsMitatoId.ToString(),
                            Area = new AreaInfo()
                            {
                                Name = reader.GetValueOrDefault<string>("LpuAreaName")
                            }
                        };

                        appointmentInfo.Staff = new MedicalStaffInfo
                        {
                            Code = reader.GetValueOrDefault<string>("DoctorsCode"),
                            FirstName = reader.GetValueOrDefault<string>("DoctorsFirstName"),
                            LastName = reader.GetValueOrDefault<string>("DoctorsLastName"),
                            MiddleName = reader.GetValueOrDefault<string>("DoctorsMiddleName"),
                            SpecializationList = new List<SpecializationInfo> 
                                {
                                    new SpecializationInfo
                                    {
                                        Code = reader.GetValueOrDefault<int>("DoctorsPostCode").ToString(),
                                        Value = reader.GetValueOrDefault<string>("DoctorsPostName"),
                                        SpecCode = reader.GetValueOrDefault<int>("DoctorsSpecCode")
                                    }
                                },
                            Lpu = new LpuInfo
                            {
                                Id = reader.GetValueOrDefault<int>("LpuCode"),
                                Code = reader.GetValueOrDefault<int>("LpuCode"),
                                FullName = reader.GetValueOrDefault<string>("LpuName"),
                                ShortName = reader.GetValueOrDefault<string>("LpuName"),
                                LpuAddress = reader.GetValueOrDefault<string>("LpuAddress"),
                                ContactInfo = reader.GetValueOrDefault<string>("LpuPhone"),
                                Kind = (LpuInfo.LpuKind)reader.GetValueOrDefault<int>("LpuKind"),
                            }
                        };
                    }
                }

                return appointmentInfo;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get appointment full info].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Maps one appointment row, shared by GetAppointmentsListByLoginData and
        /// GetAppointmentsByLpu. Counter, LpuIn, SchCounter, SchLpuIn, TimeBegin, TimeEnd and
        /// IsPaid are required and cast directly. ModifyDateTime, Room, Phone and Email are checked
        /// with HasField, so each procedure may omit them.
        /// </summary>
        private static AppointmentInfo GetAppointmentFromReader(SqlDataReader reader)
        {
            var appointmentInfo = new AppointmentInfo();

            // Any exception while reading the patient id columns is swallowed, and Patient then
            // stays null. A result set without FioCounter or FioLpuIn still maps.
            try
            {
                var prsMitatoId = new MitatoId
                {
                    Counter = reader.GetValueOrDefault<long>("FioCounter"),
                    LpuIn = reader.GetValueOrDefault<int>("FioLpuIn")
                };

                appointmentInfo.Patient = new PatientInfo
                {
                    Id = prsMitatoId.ToString()
                };
            }
            catch (Exception)
            {
                
            }

            // These are hard requirements: a missing column or a NULL here throws, and the
            // exception leaves the calling method without being logged.
            var mitatoId = new MitatoId { Counter = (long)reader["Counter"], LpuIn = (int)reader["LpuIn"] };
            appointmentInfo.Id = mitatoId.ToString();
            appointmentInfo.State = (AppointmentInfo.AppointmentState)reader.GetValueOrDefault<int>("State");

            var schMitatoId = new MitatoId { Counter = (long)reader["SchCounter"], LpuIn = (int)reader["SchLpuIn"] };
            appointmentInfo.ScheduleInfo = new ScheduleItemInfo
            {
                Id = schMitatoId.ToString(),
                BeginTime = (DateTime)reader["TimeBegin"],
                EndTime = (DateTime)reader["TimeEnd"],
                IsPaid = (bool)reader["IsPaid"] == false ? 0 : ((bool)reader["IsPaid"] == true ? 1 : 2)
            };

            // A single MedicalStaffInfo object is assigned to both the appointment and its slot,
            // so a change through either reference is visible through the other.
            appointmentInfo.ScheduleInfo.Staff = appointmentInfo.Staff = new MedicalStaffInfo
            {
                Code = reader.GetValueOrDefault<string>("DoctorsCode"),
                FirstName = reader.GetValueOrDefault<string>("DoctorsFirstName"),
                LastName = reader.GetValueOrDefault<string>("DoctorsLastName"),
                MiddleName = reader.GetValueOrDefault<string>("DoctorsMiddleName"),
                SpecializationList = new List<SpecializationInfo> 
                    {
                        new SpecializationInfo
                        {
                            Code = reader.GetValueOrDefault<int>("DoctorsPostCode").ToString(),
                            Value = reader.GetValueOrDefault<string>("DoctorsPostName"),
                            SpecCode = reader.GetValueOrDefault<int>("DoctorsSpecCode")
                        }
                    },
                Lpu = new LpuInfo
                {
                    Id = reader.GetValueOrDefault<int>("LpuCode"),
                    Code = reader.GetValueOrDefault<int>("LpuCode"),
                    FullName = reader.GetValueOrDefault<string>("LpuName"),
                    ShortName = reader.GetValueOrDefault<string>("LpuName"),
                    Kind = (LpuInfo.LpuKind)reader.GetValueOrDefault<int>("LpuKind")
                }
            };

            // HasField guards columns that only some procedures return. Without the guard, a
            // result set lacking the column would fail on that read.
            if (reader.HasField("ModifyDateTime"))
                appointmentInfo.ModifyDate = reader.GetValueOrDefault<DateTime?>("ModifyDateTime");

            // State was already read unconditionally above. This second read runs only when the
            // column exists and stores the same value again.
            if (reader.HasField("State"))
                appointmentInfo.State = (AppointmentInfo.AppointmentState)reader.GetValueOrDefault<int>("State");

            if (reader.HasField("Room"))
                appointmentInfo.ScheduleInfo.RoomNumber = reader.GetValueOrDefault<string>("Room");
            // CardNumber is read without a HasField check, so every result set passed to this
            // mapper must include it.
            appointmentInfo.CardNumber = reader.GetValueOrDefault<string>("CardNumber");

            if (reader.HasField("Phone"))
                appointmentInfo.Phone = reader.GetValueOrDefault<string>("Phone");

            if (reader.HasField("Email"))
                appointmentInfo.Email = reader.GetValueOrDefault<string>("Email");

            return appointmentInfo;
        }

        /// <summary>
        /// Runs the card-creation procedure for the patient identified by organization, document,
        /// policy and birth date. Unlike the other methods, the document number is sent as the
        /// original string without conversion to a number. Nothing is returned.
        /// </summary>
        public void СreateTimeCardPatient(int lpuId, string documentNumber, string policyNumber, DateTime birthDate)
        {
            _log.InfoFormat("[Create time card]: LPUCODE = {0},NDOC = {1},NPOLIS = {2},BIRTHDAY = {3}",
                lpuId, documentNumber, policyNumber, birthDate);

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_SurrogateMKAB"))
                    {
                        cmd.Parameters.AddWithValue("LPUCODE", lpuId);
                        cmd.Parameters.AddWithValue("NDOC", documentNumber);
                        cmd.Parameters.AddWithValue("NPOLIS", policyNumber);
                        cmd.Parameters.AddWithValue("BIRTHDAY", birthDate);

                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Create time card].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Lists referrals for one organization code, given as a string, within a date range. Every
        /// row is mapped by GetReferralFromReader, which also reads patient and linked-appointment
        /// columns, so the procedure must return all of them.
        /// </summary>
        public List<Referral> GetReferralsByLpu(string lpuid, DateTime dateStart, DateTime dateEnd)
        {
            _log.Info("[Get Referrals By Lpu]");
            _log.InfoFormat("lpuid:{0}, dateStart: {1}, dateEnd: {2}", lpuid, dateStart, dateEnd);

            List<Referral> resultList = new List<Referral>();

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetReferralsByLpu"))
                    {
                        conn.Open();

                        cmd.Parameters.AddWithValue("@lpuid", lpuid);
                        cmd.Parameters.AddWithValue("@dateStart", dateStart);
                        cmd.Parameters.AddWithValue("@dateEnd", dateEnd);

                        SqlDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            resultList.Add(GetReferralFromReader(reader));
                        }
                    }
                }

                return resultList;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get Referrals By Lpu].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public Referral GetReferral(string id)
        {
            // An id that finds no row gives null, but a database error is rethrown. Callers can
            // therefore tell an unknown id apart from a failure.
            _log.Info("[Get Referral]");
            _log.InfoFormat("id:{0}", id);

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetReferral"))
                    {
                        conn.Open();
                        cmd.Parameters.AddWithValue("@id", id);

                        SqlDataReader reader = cmd.ExecuteReader();
                        if (!reader.Read())
                            return null;

                        // Only the first row is mapped. Any further rows are ignored.
                        return GetReferralFromReader(reader);
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get Referral].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// A shared row mapper for referral result sets.
        /// </summary>
        private static Referral GetReferralFromReader(SqlDataReader reader)
        {
            // Integer ids are turned into strings. An Id of 17 becomes "17", and StaffId 305
            // becomes the staff Code "305". Patient and Appointment are built by the shared
            // mappers below, so this row must also carry their columns.
            var referral = new Referral
            {
                Id = reader.GetValueOrDefault<int>("Id").ToString(),
                Staff = new MedicalStaffInfo
                {
                    Code = reader.GetValueOrDefault<int>("StaffId").ToString(),
                    Lpu = new LpuInfo
                    {
                        Id = reader.GetValueOrDefault<int>("LpuCode"),
                        Code = reader.GetValueOrDefault<int>("LpuCode"),
                        FullName = reader.GetValueOrDefault<string>("LpuName"),
                        ShortName = reader.GetValueOrDefault<string>("LpuName")
                    }
                },
                TargetLpu = new LpuInfo
                {
                    Id = reader.GetValueOrDefault<int>("TargetLpuCode"),
                    Code = reader.GetValueOrDefault<int>("TargetLpuCode"),
                    FullName = reader.GetValueOrDefault<string>("TargetLpuName"),
                    ShortName = reader.GetValueOrDefault<string>("TargetLpuName")
                },
                Specialization = new SpecializationInfo
                {
                    Id = reader.GetValueOrDefault<int>("SpecializationId"),
                    Value = reader.GetValueOrDefault<string>("SpecializationName")
                },
                Type = (Enums.ReferralType)reader.GetValueOrDefault<int>("Type"),
                Reason = reader.GetValueOrDefault<string>("Reason"),
                MKB = reader.GetValueOrDefault<string>("MKB"),
                BenefitId = reader.GetValueOrDefault<int>("BenefitId"),
                SourceLpuCardNumber = reader.GetValueOrDefault<string>("SourceLpuCardNumber"),
                SocialStatusId = reader.GetValueOrDefault<int>("SocialStatusId"),
                Patient = GetPatientFromReader(reader),
                State = new ReferralStateType
                {
                    Code = (Enums.CodeState)reader.GetValueOrDefault<int>("State"),
                    Cause = reader.GetValueOrDefault<string>("StateCause")
                },
                RejectReason = reader.GetValueOrDefault<string>("RejectReason"),
                Appointment = GetLinkedAppointmentFromReader(reader)
            };

            return referral;
        }

        /// <summary>
        /// The appointment a referral was distributed to or a wait activated with, or null.
        /// </summary>
        private static AppointmentInfo GetLinkedAppointmentFromReader(SqlDataReader reader)
        {
            // A NULL AppointmentCounter means no linked appointment, and then the method returns
            // null without reading the other appointment columns.
            long? counter = reader.GetValueOrDefault<long?>("AppointmentCounter");
            if (!counter.HasValue)
                return null;

            // The id follows the same Counter and LpuIn pattern used for appointments everywhere
            // else in the class, so it can be matched against ids from GetAppointmentsByLpu.
            var mitatoId = new MitatoId { Counter = counter.Value, LpuIn = reader.GetValueOrDefault<int>("AppointmentLpuIn") };
            return new AppointmentInfo
            {
                Id = mitatoId.ToString(),
                State = (AppointmentInfo.AppointmentState)reader.GetValueOrDefault<int>("AppointmentState")
            };
        }

        /// <summary>
        /// The patient of a referral or wait row: its Counter and LpuIn id, name and birth date.
        /// </summary>
        private static PatientInfo GetPatientFromReader(SqlDataReader reader)
        {
            // Reads the Person-prefixed columns. Referral and wait result sets must use exactly
            // these names, while the appointment queries use other prefixes such as Fio.
            var mitatoId = new MitatoId
            {
                Counter = reader.GetValueOrDefault<long>("PersonCounter"),
                LpuIn = reader.GetValueOrDefault<int>("PersonLpuIn")
            };

            return new PatientInfo
            {
                Id = mitatoId.ToString(),
                FirstName = reader.GetValueOrDefault<string>("PersonFirstName"),
                LastName = reader.GetValueOrDefault<string>("PersonLastName"),
                MiddleName = reader.GetValueOrDefault<string>("PersonMiddleName"),
                BirthDate = reader.GetValueOrDefault<DateTime>("PersonBirthDate")
            };
        }

        /// <summary>
        /// Lists appointments for one organization code within a date range, each row mapped by
        /// GetAppointmentFromReader. An empty result gives an empty list.
        /// </summary>
        public List<AppointmentInfo> GetAppointmentsByLpu(string lpuid, DateTime dateStart, DateTime dateEnd)
        {
            _log.Info("[Get Appointments By Lpu]");
            _log.InfoFormat("lpuid:{0}, dateStart: {1}, dateEnd: {2}", lpuid, dateStart, dateEnd);

            try
            {
                List<AppointmentInfo> appointmentsList = new List<AppointmentInfo>();
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetAppointmentsByLpu"))
                    {
                        cmd.Parameters.AddWithValue("@lpuid", lpuid);
                        cmd.Parameters.AddWithValue("@dateStart", dateStart);
                        cmd.Parameters.AddWithValue("@dateEnd", dateEnd);

                        conn.Open();
                        SqlDataReader reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            appointmentsList.Add(GetAppointmentFromReader(reader));
                        }
                    }
                }
                return appointmentsList;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get Appointments By Lpu].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Lists waits for one organization code within a date range. Each row becomes one Wait,
        /// with its patient and optional linked appointment taken from the shared mappers.
        /// </summary>
        public List<Wait> GetWaitsByLpu(string lpuid, DateTime dateStart, DateTime dateEnd)
        {
            _log.Info("[Get Waits By Lpu]");
            _log.InfoFormat("lpuid:{0}, dateStart: {1}, dateEnd: {2}", lpuid, dateStart, dateEnd);

            List<Wait> resultList = new List<Wait>();

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetWaitsByLpu"))
                    {
                        conn.Open();

                        cmd.Parameters.AddWithValue("@lpuid", lpuid);
                        cmd.Parameters.AddWithValue("@dateStart", dateStart);
                        cmd.Parameters.AddWithValue("@dateEnd", dateEnd);

                        SqlDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // For Weekdays, the text "1,3,,5" gives the days numbered 1, 3 and 5,
                            // because the empty entry is removed. A non-numeric entry makes
                            // int.Parse throw FormatException, which is not a SqlException and so
                            // leaves the method unlogged.
                            var wait = new Wait
                            {
                                Id = reader.GetValueOrDefault<int>("Id"),
                                Patient = GetPatientFromReader(reader),
                                DateFrom = reader.GetValueOrDefault<DateTime>("DateFrom"),
                                DateTill = reader.GetValueOrDefault<DateTime>("DateTill"),
                                TimeFrom = reader.GetValueOrDefault<DateTime>("TimeFrom"),
                                TimeTill = reader.GetValueOrDefault<DateTime>("TimeTill"),
                                Specialization = new SpecializationInfo
                                {
                                    Id = reader.GetValueOrDefault<int>("SpecializationId"),
                                    Value = reader.GetValueOrDefault<string>("SpecializationName")
                                },
                                Staff = new MedicalStaffInfo { Code = reader.GetValueOrDefault<int>("StaffId").ToString() },
                                // Weekdays arrive as a comma-separated list of Enums.Day numbers.
                                Weekdays = reader.GetValueOrDefault<string>("Weekdays")
                                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                    .Select(d => (Enums.Day)int.Parse(d)).ToList(),
                                Appointment = GetLinkedAppointmentFromReader(reader),
                                State = (Enums.WaitState)reader.GetValueOrDefault<int>("State")
                            };

                            resultList.Add(wait);
                        }
                    }
                }

                return resultList;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get Waits By Lpu].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns the home-call reception hours of one organization, one entry per row. From and
        /// Till are passed through as text without parsing, and Weekday is cast from its number.
        /// </summary>
        public List<TimeTableHomeCall> GetTimeTableHomeCall(string lpuid)
        {
            _log.Info("[Get Time Table Home Call]");
            _log.InfoFormat("lpuid:{0}", lpuid);

            List<TimeTableHomeCall> resultList = new List<TimeTableHomeCall>();

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetTimeTableHomeCall"))
                    {
                        conn.Open();
                        cmd.Parameters.AddWithValue("@lpuid", lpuid);

                        SqlDataReader reader = cmd.ExecuteReader();
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                TimeTableHomeCall ti = new TimeTableHomeCall();
                                ti.From = reader.GetValueOrDefault<string>("From");
                                ti.Till = reader.GetValueOrDefault<string>("Till");
                                ti.Weekday = (Enums.Day)reader.GetValueOrDefault<int>("Weekday");

                                resultList.Add(ti);
                            }
                        }
                    }
                }

                return resultList;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get Time Table Home Call].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Lists home calls for one organization code within a date range. Each row supplies the
        /// doctor, patient, visit date, phone, address and status of one call.
        /// </summary>
        public List<HomeCallInfo> GetHomeCallsByLpu(string lpuid, DateTime dateStart, DateTime dateEnd)
        {
            _log.Info("[Get Home Calls By Lpu]");
            _log.InfoFormat("lpuid:{0}, dateStart: {1}, dateEnd: {2}", lpuid, dateStart, dateEnd);

            List<HomeCallInfo> resultList = new List<HomeCallInfo>();

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetHomeCallsByLpu"))
                    {
                        conn.Open();

                        cmd.Parameters.AddWithValue("@lpuid", lpuid);
                        cmd.Parameters.AddWithValue("@dateStart", dateStart);
                        cmd.Parameters.AddWithValue("@dateEnd", dateEnd);

                        SqlDataReader reader = cmd.ExecuteReader();

                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // The patient id is built from id_patient and lpu_patient in the
                                // same Counter and LpuIn form as the other ids.
                                var mitatoId = new MitatoId
                                {
                                    Counter = reader.GetValueOrDefault<long>("id_patient"),
                                    LpuIn = reader.GetValueOrDefault<int>("lpu_patient")
                                };

                                var homeCallInfo = new HomeCallInfo();

                                // The doctor gets a single-entry specialization list with only the
                                // post code, as a string, and the specialty code. The Value name
                                // is left unset.
                                var staffsList = new List<SpecializationInfo>();
                                var staff = new SpecializationInfo
                                {
                                    Code = reader.GetValueOrDefault<int>("POSTCode").ToString(),
                                    SpecCode = reader.GetValueOrDefault<int>("Speccode")
                                };
                                staffsList.Add(staff);

                                homeCallInfo.Staff = new MedicalStaffInfo()
                                {
                                    Code = reader.GetValueOrDefault<string>("DrCode"),
                                    SpecializationList = staffsList,
                                    Lpu = new LpuInfo 
                                    { 
                                        Id = reader.GetValueOrDefault<int>("lpucode"),
                                        Code = reader.GetValueOrDefault<int>("lpucode"),
                                        ParentLpuId = reader.GetValueOrDefault<int>("ParentLpuCode")
                                    }
                                };

                                homeCallInfo.Date = reader.GetValueOrDefault<DateTime>("Date");

                                // MiddleName is always set to an empty string and Sex to Unknown.
                                // These are fixed values, not read from the row.
                                homeCallInfo.Patient = new PatientInfo()
                                {
                                    Id = mitatoId.ToString(),
                                    FirstName = reader.GetValueOrDefault<string>("NAME"),
                                    LastName = reader.GetValueOrDefault<string>("SURNAME"),
                                    MiddleName = "",
                                    BirthDate = reader.GetValueOrDefault<DateTime>("BIRTHDAY"),
                                    Sex = Sex.Unknown,
                                    Document = new DocumentInfo()
                                    {
                                        Number = reader.GetValueOrDefault<long>("ndoc").ToString(),
                                        Series = reader.GetValueOrDefault<string>("SDOC")
                                    },

                                    Policy = new PolicyInfo()
                                    {
                                        Number = reader.GetValueOrDefault<string>("NPOLIS"),
                                        Series = reader.GetValueOrDefault<string>("SPOLIS")
                                    }
                                };

                                // Phone and address are taken from the row as text, without
                                // validation.
                                homeCallInfo.Phone = reader.GetValueOrDefault<string>("MOB_CONTACT");

                                homeCallInfo.Additions = new HomeCallAdditions()
                                {
                                    Address = reader.GetValueOrDefault<string>("BILL_ADRES")
                                };

                                // The Status text is compared with the enum member names, so the
                                // comparison is exact and case-sensitive. Any other text,
                                // including NULL, becomes Registered.
                                homeCallInfo.Status = reader.GetValueOrDefault<string>("Status") == Enums.StatusHomeCall.Canceled.ToString()
                                           ? Enums.StatusHomeCall.Canceled
                                           : reader.GetValueOrDefault<string>("Status") == Enums.StatusHomeCall.MovedToEmergency.ToString()
                                              ? Enums.StatusHomeCall.MovedToEmergency
                                              : reader.GetValueOrDefault<string>("Status") == Enums.StatusHomeCall.MovedToAmbulance.ToString()
                                                 ? Enums.StatusHomeCall.MovedToAmbulance
                                                 : Enums.StatusHomeCall.Registered;

                                resultList.Add(homeCallInfo);
                            }
                        }
                    }
                }

                return resultList;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get Home Calls By Lpu].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        #region Telecon
        /// <summary>
        /// Returns one item per row, and rows are not grouped. A doctor with two intervals on the
        /// same day therefore appears as two items, each with a one-entry specialization list and a
        /// one-entry interval list.
        /// </summary>
        public List<HomeMedicalStaffInfo> GetHomeMedicalStaffs(string lpuid, DateTime dateStart, DateTime dateEnd)
        {
            _log.Info("[Get Home Medical Staffs]");
            _log.InfoFormat("lpuid:{0}, dateStart: {1}, dateEnd: {2}", lpuid, dateStart, dateEnd);

            List<HomeMedicalStaffInfo> resultList = new List<HomeMedicalStaffInfo>();

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetHomeMedicalStaffs"))
                    {
                        conn.Open();

                        cmd.Parameters.AddWithValue("@lpuid", lpuid);
                        cmd.Parameters.AddWithValue("@dateStart", dateStart);
                        cmd.Parameters.AddWithValue("@dateEnd", dateEnd);

                        SqlDataReader reader = cmd.ExecuteReader();

                        if (reader != null)
                        {
                            _log.Info("[Get Home Medical Staffs]");
                            while (reader.Read())
                            {
                                var homeMedicalStaffInfo = new HomeMedicalStaffInfo();

                                var staffsList = new List<SpecializationInfo>();
                                var staff = new SpecializationInfo
                                {
                                    Code = reader.GetValueOrDefault<int>("POSTCode").ToString(),
                                    SpecCode = reader.GetValueOrDefault<int>("SPECCODE"),
                                    Value = reader.GetValueOrDefault<string>("Value")
                                };
                                staffsList.Add(staff);

                                var interList = new List<Interval>();
                                var inter = new Interval
                                {
                                    From = reader.GetValueOrDefault<string>("From"),
                                    Till = reader.GetValueOrDefault<string>("Till")
                                };
                                interList.Add(inter);

                                homeMedicalStaffInfo.Staff = new MedicalStaffInfo()
                                {
                                    Code = reader.GetValueOrDefault<string>("Code"),
                                    SpecializationList = staffsList,
                                    Lpu = new LpuInfo
                                    {
                                        Id = reader.GetValueOrDefault<int>("lpucode"),
                                        Code = reader.GetValueOrDefault<int>("lpucode"),
                                        ParentLpuId = reader.GetValueOrDefault<int>("ParentLpuCode"),
                                        FullName = reader.GetValueOrDefault<string>("lpuName")
                                    }
                                };

                                // Each item's schedule holds exactly one day, and that day holds
                                // the single interval read from this row.
                                homeMedicalStaffInfo.Schedule = new Shedule()
                                {
                                    Day = new SheduleDay()
                                    {
                                        RegisteredAt = reader.GetValueOrDefault<DateTime>("RegisteredAt"),
                                        Date = reader.GetValueOrDefault<DateTime>("Date"),
                                        State = reader.GetValueOrDefault<string>("State"),
                                        Intervals = interList
                                    }

                                };

                                resultList.Add(homeMedicalStaffInfo);
                            }
                        }
                    }
                }

                return resultList;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get Home Medical Staffs].Error: {0}, Stack: {1}", ex.Message, ex.StackTrace);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Lists teleconsultation requests for one organization code within a date range. The
        /// requesting staff member, the target organization, the specialization and the target
        /// doctor are filled only with the ids and names present in the row.
        /// </summary>
        public List<TeleconRequest> GetTeleconRequestsByLpu(string lpuid, DateTime dateStart, DateTime dateEnd)
        {
            _log.Info("[Get Telecon Requests By Lpu]");
            _log.InfoFormat("lpuid:{0}, dateStart: {1}, dateEnd: {2}", lpuid, dateStart, dateEnd);

            List<TeleconRequest> resultList = new List<TeleconRequest>();

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_GetTeleconRequestsByLpu"))
                    {
                        conn.Open();

                        cmd.Parameters.AddWithValue("@lpuid", lpuid);
                        cmd.Parameters.AddWithValue("@dateStart", dateStart);
                        cmd.Parameters.AddWithValue("@dateEnd", dateEnd);

                        SqlDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            resultList.Add(new TeleconRequest
                            {
                                Id = reader.GetValueOrDefault<int>("Id"),
                                TeleconId = reader.GetValueOrDefault<int>("TeleconId"),
                                Staff = new MedicalStaffInfo
                                {
                                    Code = reader.GetValueOrDefault<string>("StaffCode"),
                                    Lpu = new LpuInfo
                                    {
                                        Id = reader.GetValueOrDefault<int>("StaffLpuCode"),
                                        Code = reader.GetValueOrDefault<int>("StaffLpuCode")
                                    }
                                },
                                Name = reader.GetValueOrDefault<string>("Name"),
                                Description = reader.GetValueOrDefault<string>("Description"),
                                DateFrom = reader.GetValueOrDefault<DateTime>("DateFrom"),
                                DateTill = reader.GetValueOrDefault<DateTime>("DateTill"),
                                TimeFrom = reader.GetValueOrDefault<DateTime>("TimeFrom"),
                                TimeTill = reader.GetValueOrDefault<DateTime>("TimeTill"),
                                TargetLpu = new LpuInfo
                                {
                                    Id = reader.GetValueOrDefault<int>("TargetLpuCode"),
                                    Code = reader.GetValueOrDefault<int>("TargetLpuCode"),
                                    FullName = reader.GetValueOrDefault<string>("TargetLpuName"),
                                    ShortName = reader.GetValueOrDefault<string>("TargetLpuName")
                                },
                                TargetSpecialization = new SpecializationInfo
                                {
                                    Id = reader.GetValueOrDefault<int>("TargetSpecializationId"),
                                    Value = reader.GetValueOrDefault<string>("TargetSpecializationName")
                                },
                                TargetStaff = new MedicalStaffInfo { Code = reader.GetValueOrDefault<string>("TargetStaffCode") },
                                RejectReason = reader.GetValueOrDefault<string>("RejectReason"),
                                IsUrgent = reader.GetValueOrDefault<bool>("IsUrgent"),
                                State = (Enums.TeleconState)reader.GetValueOrDefault<int>("State"),
                                RegisteredAt = reader.GetValueOrDefault<DateTime>("RegisteredAt")
                            });
                        }
                    }
                }

                return resultList;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Get Telecon Requests By Lpu].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// Creates a referral and returns its new id as a string. The patient is identified by
        /// policy number, document number and birth date, and the document number is converted to a
        /// bigint first. Request fields go to the procedure unchanged.
        /// </summary>
        public Identificate CreateReferral(CreateReferralRequest request)
        {
            _log.Info("[Create Referral]");
            _log.InfoFormat("lpuid:{0}, targetLpuId: {1}, PatientBirthday: {2}, PatientDocumentNumber: {3}, PatientPolicyNumber: {4}",
                request.LpuId, request.TargetLpuId, request.PatientBirthday, request.PatientDocumentNumber, request.PatientPolicyNumber);

            Identificate resultIdent = new Identificate();

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_CreateReferral"))
                    {
                        conn.Open();

                        cmd.Parameters.AddWithValue("@lpuid", request.LpuId);
                        cmd.Parameters.AddWithValue("@staffId", request.StaffId);
                        cmd.Parameters.AddWithValue("@targetLpuId", request.TargetLpuId);
                        cmd.Parameters.AddWithValue("@type", (int)request.Type);
                        cmd.Parameters.AddWithValue("@targetSpecializationId", request.TargetSpecializationId);
                        cmd.Parameters.AddWithValue("@PatientPolicyNumber", request.PatientPolicyNumber);
                        cmd.Parameters.AddWithValue("@PatientDocumentNumber", Convert.ToInt64(request.PatientDocumentNumber));
                        cmd.Parameters.AddWithValue("@PatientBirthday", request.PatientBirthday);
                        cmd.Parameters.AddWithValue("@mkb", request.MKB);
                        cmd.Parameters.AddWithValue("@reason", request.Reason);
                        cmd.Parameters.AddWithValue("@sourceLpuCardNumber", request.SourceLpuCardNumber);
                        cmd.Parameters.AddWithValue("@socialStatusId", request.SocialStatusId);
                        cmd.Parameters.AddWithValue("@benefitId", request.BenefitId);

                        SqlDataReader reader = cmd.ExecuteReader();
                        // When the procedure returns no row, the returned Identificate keeps Id
                        // unset instead of signalling an error.
                        if (reader.Read())
                            resultIdent.Id = reader.GetValueOrDefault<int>("Id").ToString();
                    }
                }

                return resultIdent;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Create Referral].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Result is false, with the reason, when the referral is unknown or no longer New.
        /// </summary>
        public ResultType DeclineReferral(DeclineReferralRequest request)
        {
            // The procedure reports the outcome as a row with Result and Reason columns rather
            // than raising an error. Only SQL errors reach the catch block.
            _log.Info("[Decline Referral]");
            _log.InfoFormat("id:{0}, rejectReason: {1}", request.Id, request.RejectReason);

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_DeclineReferral"))
                    {
                        conn.Open();

                        cmd.Parameters.AddWithValue("@id", request.Id);
                        cmd.Parameters.AddWithValue("@rejectReason", request.RejectReason);

                        SqlDataReader reader = cmd.ExecuteReader();
                        // The return value of Read is not checked, so the mapping below expects
                        // the procedure to always return exactly one row.
                        reader.Read();
                        return new ResultType
                        {
                            Result = reader.GetValueOrDefault<bool>("Result"),
                            Reason = reader.GetValueOrDefault<string>("Reason")
                        };
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Decline Referral].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Result is false, with the reason, when the referral is unknown or no longer New.
        /// </summary>
        public ResultType DistributeReferral(DistributeReferralRequest request)
        {
            // Links a referral to an appointment id through the procedure. Like DeclineReferral,
            // it reads the outcome from a single Result and Reason row.
            _log.Info("[Distribute Referral]");
            _log.InfoFormat("id:{0}, appointmentId: {1}", request.Id, request.AppontmentId);

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_DistributeReferral"))
                    {
                        conn.Open();

                        cmd.Parameters.AddWithValue("@id", request.Id);
                        cmd.Parameters.AddWithValue("@appointmentId", request.AppontmentId);

                        SqlDataReader reader = cmd.ExecuteReader();
                        reader.Read();
                        return new ResultType
                        {
                            Result = reader.GetValueOrDefault<bool>("Result"),
                            Reason = reader.GetValueOrDefault<string>("Reason")
                        };
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Distribute Referral].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Creates a wait and returns its new id as a string. The patient is identified the same
        /// way as in CreateReferral, and the wait's date, time, specialization, staff and weekday
        /// constraints are passed through.
        /// </summary>
        public Identificate CreateWait(CreateWaitRequest request)
        {
            _log.Info("[Create Wait]");
            _log.InfoFormat("lpuid:{0}, PatientBirthday: {1}, PatientDocumentNumber: {2}, PatientPolicyNumber: {3}",
                request.LpuId, request.PatientBirthday, request.PatientDocumentNumber, request.PatientPolicyNumber);

            Identificate resultIdent = new Identificate();

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_CreateWait"))
                    {
                        conn.Open();

                        cmd.Parameters.AddWithValue("@lpuid", request.LpuId);
                        cmd.Parameters.AddWithValue("@PatientPolicyNumber", request.PatientPolicyNumber);
                        cmd.Parameters.AddWithValue("@PatientDocumentNumber", Convert.ToInt64(request.PatientDocumentNumber));
                        cmd.Parameters.AddWithValue("@PatientBirthday", request.PatientBirthday);
                        cmd.Parameters.AddWithValue("@dateFrom", request.DateFrom);
                        cmd.Parameters.AddWithValue("@dateTill", request.DateTill);
                        cmd.Parameters.AddWithValue("@timeFrom", request.TimeFrom);
                        cmd.Parameters.AddWithValue("@timeTill", request.TimeTill);
                        cmd.Parameters.AddWithValue("@specializationId", request.SpecializationId);
                        cmd.Parameters.AddWithValue("@staffId", request.StaffId);
                        // Weekdays go as a comma-separated list of Enums.Day numbers.
                        cmd.Parameters.AddWithValue("@weekdays",
                            string.Join(",", (request.Weekdays ?? new List<Enums.Day>()).Select(d => (int)d)));

                        SqlDataReader reader = cmd.ExecuteReader();
                        if (reader.Read())
                            resultIdent.Id = reader.GetValueOrDefault<int>("Id").ToString();
                    }
                }

                return resultIdent;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Create Wait].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// An unknown id is a database error.
        /// </summary>
        public void DeleteWait(DeleteWaitRequest request)
        {
            // Removes a wait with a reason. Nothing is returned, so an exception is the only
            // failure signal.
            _log.Info("[Delete Wait]");
            _log.InfoFormat("id:{0}, rejectReason: {1}", request.Id, request.RejectReason);

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_DeleteWait"))
                    {
                        cmd.Parameters.AddWithValue("@id", request.Id);
                        cmd.Parameters.AddWithValue("@rejectReason", request.RejectReason);

                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Delete Wait].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// An unknown id is a database error.
        /// </summary>
        public void ActivateWait(ActivateWaitRequest request)
        {
            // Links a wait to an appointment id. As in DeleteWait, only a raised error reports
            // failure.
            _log.Info("[Activate Wait]");
            _log.InfoFormat("id:{0}, appointmentId: {1}", request.Id, request.AppontmentId);

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_ActivateWait"))
                    {
                        cmd.Parameters.AddWithValue("@id", request.Id);
                        cmd.Parameters.AddWithValue("@appointmentId", request.AppontmentId);

                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Activate Wait].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Creates a home call and returns its id in the Counter and LpuIn string form. The patient
        /// is identified by policy number, document number and birth date, and request.Additions is
        /// sent as its ToString text.
        /// </summary>
        public Identificate CreateHomeCall(CreateHomeCallRequest request)
        {
            _log.Info("[Create Home Call]");
            _log.InfoFormat("lpuid:{0}, PatientBirthday: {1}, PatientDocumentNumber: {2}, PatientPolicyNumber: {3}", request.LpuId, request.PatientBirthday, request.PatientDocumentNumber, request.PatientPolicyNumber);

            Identificate resultIdent = new Identificate();

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_CreateHomeCall"))
                    {
                        conn.Open();

                        cmd.Parameters.AddWithValue("@lpucode", request.LpuId);
                        cmd.Parameters.AddWithValue("@DATEVISIT", request.Date);
                        cmd.Parameters.AddWithValue("@PatientPolicyNumber", request.PatientPolicyNumber);
                        cmd.Parameters.AddWithValue("@PatientDocumentNumber", Convert.ToInt64(request.PatientDocumentNumber));
                        cmd.Parameters.AddWithValue("@PatientBirthday", request.PatientBirthday);
                        cmd.Parameters.AddWithValue("@Additions", request.Additions.ToString());
                        cmd.Parameters.AddWithValue("@DRCODE", request.StaffId);

                        var counterParameter = new SqlParameter()
                        {
                            ParameterName = "counter",
                            SqlDbType = SqlDbType.BigInt,
                            Direction = ParameterDirection.Output
                        };

                        cmd.Parameters.Add(counterParameter);

                        var lpuInParameter = new SqlParameter()
                        {
                            ParameterName = "lpuInout",
                            SqlDbType = SqlDbType.Int,
                            Direction = ParameterDirection.Output
                        };

                        cmd.Parameters.Add(lpuInParameter);

                        // The connection is already open, and the id is taken from the first row's
                        // id and id_lpuin columns.
                        SqlDataReader reader = cmd.ExecuteReader();

                        if (reader != null && reader.Read())
                        {
                            var mitatoId = new MitatoId
                            {
                                Counter = reader.GetValueOrDefault<long>("id"),
                                LpuIn = reader.GetValueOrDefault<int>("id_lpuin")
                            };
                            // If no row comes back, Id stays unset, as in CreateReferral.
                            resultIdent.Id = mitatoId.ToString();
                        }     
                    }
                }

                return resultIdent;
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Create Home Call].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Cancels a home call whose id string is parsed back into its Counter and LpuIn parts, the
        /// reverse of the ToString form that CreateHomeCall returns.
        /// </summary>
        public void DeleteHomeCall(DeleteHomeCallRequest request)
        {
            _log.Info("[Delete Home Call]");
            _log.InfoFormat("id:{0}, reason: {1}", request.Id, request.RejectReason);

            // The id is parsed before the try block, so a parse failure leaves the method unlogged
            // and unwrapped.
            var mitatoId = MitatoId.Parse(request.Id);

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_DeleteHomeCall "))
                    {
                        conn.Open();

                        cmd.Parameters.AddWithValue("@id", mitatoId.Counter);
                        cmd.Parameters.AddWithValue("@id_lpuin", mitatoId.LpuIn);
                        cmd.Parameters.AddWithValue("@sause_del", request.RejectReason);

                        SqlDataReader reader = cmd.ExecuteReader();
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Delete Home Call].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// An unknown id is a database error.
        /// </summary>
        public void AcceptTeleconRequest(AcceptTeleconRequestRequest request)
        {
            // Accepts a teleconsultation request by id. Nothing is returned, and an exception is
            // the only failure signal.
            _log.Info("[Accept Telecon Request]");
            _log.InfoFormat("id:{0}", request.Id);

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_AcceptTeleconRequest"))
                    {
                        cmd.Parameters.AddWithValue("@id", request.Id);

                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Accept Telecon Request].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// An unknown id is a database error.
        /// </summary>
        public void DeclineTeleconRequest(DeclineTeleconRequestRequest request)
        {
            // Declines a teleconsultation request by id with a reason. Failure shows only as an
            // exception.
            _log.Info("[Decline Telecon Request]");
            _log.InfoFormat("id:{0}, reason: {1}", request.Id, request.Reason);

            try
            {
                using (SqlConnection conn = new SqlConnection(GetMainDBConnectionString()))
                {
                    using (SqlCommand cmd = CreateCommand(conn, "oc_DeclineTeleconRequest"))
                    {
                        cmd.Parameters.AddWithValue("@id", request.Id);
                        cmd.Parameters.AddWithValue("@reason", request.Reason);

                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Decline Telecon Request].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// тестовый метод, проверяет соединение с БД
        /// </summary>
        public void Test()
        {
            // Opens and closes three connections in turn: the main one and two derived from it.
            // The first one that fails stops the check, and its message is logged and rethrown.
            _log.Info("[Test]");

            try
            {
                SqlConnection conn = new SqlConnection(GetMainDBConnectionString());
                conn.Open();
                conn.Dispose();

                // The second and third connection strings come from replacing one database name in
                // the main string. If that name does not occur there, Replace returns the string
                // unchanged and the main database is simply opened again.
                string _mainStomDB = GetMainDBConnectionString().Replace("polyclinic_2010", "AKTPAK");
                conn = new SqlConnection(_mainStomDB);
                conn.Open();
                conn.Dispose();

                string _mitatoOMSDB = GetMainDBConnectionString().Replace("polyclinic_2010", "OMS");
                conn = new SqlConnection(_mitatoOMSDB);
                conn.Open();
                conn.Dispose();
            }
            catch (SqlException ex)
            {
                _log.ErrorFormat("[Test].Error: {0}", ex.Message);
                throw new Exception(ex.Message);
            }
        }
    }
}
