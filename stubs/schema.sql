-- Part of the SQL Server stand-in (see TdsStandIn/Program.cs): the MIS database "polyclinic_2010"
-- on PostgreSQL. Each stored procedure the code calls is a function of the same name; a procedure
-- with several result sets returns a cursor for each; OUT parameters named as the call's output
-- parameters fill those. smallint columns reach the client as tinyint.

CREATE SCHEMA sys;
CREATE VIEW sys.tables AS
    SELECT table_name AS name FROM information_schema.tables WHERE table_schema = 'public';

CREATE TABLE database_version (version text NOT NULL);
INSERT INTO database_version VALUES ('1.0.0');

CREATE FUNCTION usp_GetDatabaseVersion() RETURNS TABLE ("Version" text)
    LANGUAGE sql AS $$ SELECT version FROM database_version LIMIT 1 $$;

-- MIS tables -------------------------------------------------------------------------------------

CREATE TABLE lpu (
    lpu_code int PRIMARY KEY, parent_lpu_code int, lpu_name text NOT NULL, address text, okato text,
    contacts text, lpu_kind int NOT NULL, no_internet int NOT NULL DEFAULT 0,
    is_create_amb_card smallint NOT NULL DEFAULT 0);

CREATE TABLE post (post_code int PRIMARY KEY, post_name text NOT NULL, spec_code int NOT NULL);

CREATE TABLE doctor (doctor_code text PRIMARY KEY, first_name text, last_name text, middle_name text);

CREATE TABLE doctor_post (
    doctor_code text REFERENCES doctor, lpu_code int REFERENCES lpu, post_code int REFERENCES post,
    talon_types int NOT NULL, schedule_age int NOT NULL, talon_paid_status int NOT NULL,
    PRIMARY KEY (doctor_code, lpu_code, post_code));

CREATE TABLE doctor_area (doctor_code text REFERENCES doctor, area_name text NOT NULL);

-- A slot; it is booked while an active appointment (state 1 or 5) holds it.
CREATE TABLE slot (
    counter bigint, lpu_in int, doctor_code text REFERENCES doctor, lpu_code int REFERENCES lpu,
    time_begin timestamp NOT NULL, time_end timestamp NOT NULL, can_sign_in boolean NOT NULL,
    is_paid boolean NOT NULL DEFAULT false, room_number text, availability_status int NOT NULL,
    schedule_age smallint NOT NULL, registered_at timestamp NOT NULL DEFAULT now()::timestamp(0),
    PRIMARY KEY (counter, lpu_in));

CREATE TABLE patient (
    counter bigint, lpu_in int, first_name text, last_name text, middle_name text, birth_date date NOT NULL,
    document_number bigint, document_series text, document_series_number smallint, policy_number text,
    policy_series text, base_lpu_code int REFERENCES lpu, area_name text, surrogate smallint NOT NULL DEFAULT 0,
    mob_contact text, PRIMARY KEY (counter, lpu_in));

CREATE TABLE card (
    card_number text NOT NULL, patient_counter bigint, patient_lpu_in int, lpu_code int REFERENCES lpu,
    FOREIGN KEY (patient_counter, patient_lpu_in) REFERENCES patient);

CREATE TABLE appointment (
    counter bigserial, lpu_in int, slot_counter bigint, slot_lpu_in int, patient_counter bigint,
    patient_lpu_in int, state int NOT NULL, created_date timestamp NOT NULL, modify_date timestamp,
    email text, phone text, location int, PRIMARY KEY (counter, lpu_in),
    FOREIGN KEY (slot_counter, slot_lpu_in) REFERENCES slot,
    FOREIGN KEY (patient_counter, patient_lpu_in) REFERENCES patient);

CREATE TABLE home_call_hours (lpu_code int REFERENCES lpu, weekday int NOT NULL, from_time text, till_time text);

CREATE TABLE home_call (
    call_id bigserial, call_lpu_in int NOT NULL, lpu_code int REFERENCES lpu, doctor_code text,
    visit_date timestamp NOT NULL, patient_counter bigint, patient_lpu_in int, additions text,
    status text NOT NULL DEFAULT 'Registered', cancel_cause text, PRIMARY KEY (call_id, call_lpu_in),
    FOREIGN KEY (patient_counter, patient_lpu_in) REFERENCES patient);

CREATE TABLE home_duty (
    doctor_code text REFERENCES doctor, lpu_code int REFERENCES lpu, post_code int REFERENCES post,
    duty_date date NOT NULL, from_time text NOT NULL, till_time text NOT NULL,
    registered_at timestamp NOT NULL DEFAULT now()::timestamp(0), state text NOT NULL DEFAULT 'Success');

-- Sample data: slots and home-visit days are placed relative to the day the data is loaded ---------

INSERT INTO lpu VALUES
    (1, NULL, 'Городская поликлиника № 1', 'ул. Ленина, 1', '45000000001', '+7 495 000-00-01', 4, 0, 0),
    (2, 1, 'Филиал № 1 поликлиники № 1', 'ул. Мира, 5', '45000000002', '+7 495 000-00-02', 1, 0, 0),
    (3, NULL, 'Детская поликлиника № 3', 'ул. Садовая, 7', '45000000003', '+7 495 000-00-03', 1, 0, 1),
    (4, NULL, 'Кожно-венерологический диспансер', 'ул. Лесная, 9', '45000000004', '+7 495 000-00-04', 2, 1, 0);

INSERT INTO post VALUES (10, 'Врач-терапевт участковый', 27), (11, 'Врач-хирург', 39),
    (12, 'Врач-педиатр участковый', 52), (13, 'Врач-дерматовенеролог', 14);

INSERT INTO doctor VALUES ('D101', 'Иван', 'Петров', 'Сергеевич'), ('D102', 'Анна', 'Смирнова', 'Олеговна'),
    ('D301', 'Мария', 'Козлова', 'Ивановна'), ('D401', 'Олег', 'Орлов', 'Павлович');

INSERT INTO doctor_post VALUES ('D101', 1, 10, 3, 1, 1), ('D101', 1, 11, 2, 1, 1), ('D102', 2, 10, 3, 1, 1),
    ('D301', 3, 12, 3, 2, 1), ('D401', 4, 13, 2, 3, 2);

INSERT INTO doctor_area VALUES ('D101', 'Участок 1'), ('D101', 'Участок 2'), ('D102', 'Участок 5'),
    ('D301', 'Педиатрический участок 1');

-- Four slots a day on days 1-5 for D101, D301 (children) and D401 (paid): the first of each day of
-- D101 and D301 already booked below, the last one not open for booking.
INSERT INTO slot (counter, lpu_in, doctor_code, lpu_code, time_begin, time_end, can_sign_in, is_paid,
                  room_number, availability_status, schedule_age)
SELECT row_number() OVER (ORDER BY d.doctor_code, day, n) + 1000, d.lpu_code, d.doctor_code, d.lpu_code,
       current_date + day + time '09:00' + n * interval '30 minutes',
       current_date + day + time '09:30' + n * interval '30 minutes',
       n < 3, d.doctor_code = 'D401', '1' || d.lpu_code || n, CASE WHEN n < 3 THEN 2 ELSE 0 END,
       CASE WHEN d.doctor_code = 'D301' THEN 2 WHEN d.doctor_code = 'D401' THEN 3 ELSE 1 END
FROM (VALUES ('D101', 1), ('D301', 3), ('D401', 4)) AS d(doctor_code, lpu_code),
     generate_series(1, 5) AS day, generate_series(0, 3) AS n;

INSERT INTO patient VALUES
    (501, 1, 'Сергей', 'Иванов', 'Петрович', '1980-05-17', 4510123456, '45 10', 1, '7700000000000001', 'ЕНП', 1, 'Участок 1', 0, '+7 916 000-00-01'),
    (502, 3, 'Катя', 'Сидорова', 'Андреевна', current_date - interval '8 years', 4611654321, '46 11', 1, '7700000000000002', 'ЕНП', 3, 'Педиатрический участок 1', 0, '+7 916 000-00-02'),
    (503, 1, 'Павел', 'Блохин', 'Ильич', '1975-01-02', 4512111111, '45 12', 1, '7700000000000003', 'ЕНП', 1, 'Участок 2', 1, NULL),
    (504, 2, 'Ольга', 'Дубова', 'Петровна', '1990-03-04', 4513222222, '45 13', 2, '7700000000000004', 'ЕНП', 2, 'Участок 5', 0, NULL);

INSERT INTO card VALUES ('1-501', 501, 1, 1), ('2-501', 501, 1, 2), ('3-502', 502, 3, 3), ('1-503', 503, 1, 1),
    ('2-504', 504, 2, 2), ('2-504a', 504, 2, 2);

INSERT INTO appointment (counter, lpu_in, slot_counter, slot_lpu_in, patient_counter, patient_lpu_in, state,
                         created_date, email, phone, location)
SELECT 9000 + row_number() OVER (ORDER BY s.counter), s.lpu_in, s.counter, s.lpu_in,
       CASE s.lpu_code WHEN 3 THEN 502 ELSE 504 END, CASE s.lpu_code WHEN 3 THEN 3 ELSE 2 END, 1,
       now()::timestamp(0), 'patient@example.org', '+7 916 000-00-09', 15
FROM slot s WHERE s.doctor_code IN ('D101', 'D301') AND s.time_begin::time = time '09:00';
ALTER SEQUENCE appointment_counter_seq RESTART WITH 10001;

INSERT INTO home_call_hours VALUES (1, 0, '08:00', '14:00'), (1, 2, '08:00', '14:00'), (1, 4, '10:00', '16:00'),
    (3, 1, '09:00', '13:00');

INSERT INTO home_call (call_lpu_in, lpu_code, doctor_code, visit_date, patient_counter, patient_lpu_in, additions)
VALUES (1, 1, 'D101', current_date + 1, 501, 1, 'ул. Ленина, 10, кв. 5 Москва Причина: температура');

INSERT INTO home_duty (doctor_code, lpu_code, post_code, duty_date, from_time, till_time)
SELECT 'D101', 1, 10, current_date + day, f, t
FROM generate_series(1, 3) AS day, (VALUES ('08:00', '11:00'), ('12:00', '14:00')) AS i(f, t);

-- Stored procedures ------------------------------------------------------------------------------

CREATE FUNCTION slot_booker(s slot) RETURNS bigint LANGUAGE sql STABLE AS $$
    SELECT a.patient_counter FROM appointment a
    WHERE a.slot_counter = s.counter AND a.slot_lpu_in = s.lpu_in AND a.state IN (1, 5) LIMIT 1 $$;

CREATE FUNCTION oc_GetLpuList(minDate timestamp, maxDate timestamp)
RETURNS TABLE (LpuCode int, ParentLpuCode int, LpuName text, Address text, Okato text, Contacts text,
               LpuKind int, HasSchedule int, NoInternet int, IsCreateAmbCard smallint)
LANGUAGE sql AS $$
    SELECT l.lpu_code, l.parent_lpu_code, l.lpu_name, l.address, l.okato, l.contacts, l.lpu_kind,
           CASE WHEN EXISTS (SELECT 1 FROM slot s WHERE s.lpu_code = l.lpu_code AND s.can_sign_in
                             AND s.time_begin BETWEEN minDate AND maxDate AND slot_booker(s) IS NULL)
                THEN 1 ELSE 0 END,
           l.no_internet, l.is_create_amb_card
    FROM lpu l ORDER BY l.lpu_code $$;

CREATE FUNCTION oc_GetLpuByCode(lpuCode int)
RETURNS TABLE (LpuName text, Okato text, Address text, Contacts text, LpuKind int, IsCreateAmbCard smallint)
LANGUAGE sql AS $$
    SELECT lpu_name, okato, address, contacts, lpu_kind, is_create_amb_card FROM lpu WHERE lpu_code = lpuCode $$;

CREATE FUNCTION oc_GetDoctorsList(lpuCode int, minSchedulePeriod timestamp, maxSchedulePeriod timestamp)
RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
DECLARE doctors refcursor := 'doctors'; areas refcursor := 'areas';
BEGIN
    OPEN doctors FOR
        SELECT d.doctor_code AS Code, d.first_name AS FirstName, d.last_name AS LastName,
               d.middle_name AS MiddleName, p.post_code AS PostCode, p.post_name AS PostName,
               l.lpu_code AS LpuCode, l.lpu_name AS LpuName, dp.talon_types AS TalonTypes,
               dp.schedule_age AS ScheduleAge, dp.talon_paid_status AS TalonPaidStatus
        FROM doctor_post dp JOIN doctor d USING (doctor_code) JOIN post p USING (post_code)
             JOIN lpu l ON l.lpu_code = dp.lpu_code
        WHERE dp.lpu_code = lpuCode ORDER BY d.doctor_code, p.post_code;
    RETURN NEXT doctors;
    OPEN areas FOR
        SELECT a.doctor_code AS DoctorsCode, a.area_name AS AreaName FROM doctor_area a
        WHERE a.doctor_code IN (SELECT dp.doctor_code FROM doctor_post dp WHERE dp.lpu_code = lpuCode);
    RETURN NEXT areas;
END $$;

CREATE FUNCTION oc_GetDoctorByCode(doctorsCode text)
RETURNS TABLE (Code text, FirstName text, LastName text, MiddleName text, PostCode int, PostName text,
               SpecCode int, LpuCode int, LpuName text, AreaName text)
LANGUAGE sql AS $$
    SELECT d.doctor_code, d.first_name, d.last_name, d.middle_name, p.post_code, p.post_name, p.spec_code,
           l.lpu_code, l.lpu_name,
           (SELECT a.area_name FROM doctor_area a WHERE a.doctor_code = d.doctor_code ORDER BY a.area_name LIMIT 1)
    FROM doctor d JOIN doctor_post dp USING (doctor_code) JOIN post p USING (post_code)
         JOIN lpu l ON l.lpu_code = dp.lpu_code
    WHERE d.doctor_code = doctorsCode ORDER BY p.post_code LIMIT 1 $$;

CREATE FUNCTION oc_GetDoctorsSchedule(doctorsCode text, lpuCode int, timeBegin timestamp, timeEnd timestamp)
RETURNS TABLE (Counter bigint, LpuIn int, TimeBegin timestamp, TimeEnd timestamp, CanSingIn boolean,
               IsPaid boolean, RoomNumber text, PersonCounter bigint, AvailabilityStatus int,
               ScheduleAge smallint, RegisteredAt timestamp)
LANGUAGE sql AS $$
    SELECT s.counter, s.lpu_in, s.time_begin, s.time_end, s.can_sign_in AND slot_booker(s) IS NULL,
           s.is_paid, s.room_number, coalesce(slot_booker(s), 0),
           CASE WHEN slot_booker(s) IS NULL THEN s.availability_status ELSE 0 END,
           s.schedule_age, s.registered_at
    FROM slot s
    WHERE s.doctor_code = doctorsCode AND s.lpu_code = lpuCode AND s.time_begin BETWEEN timeBegin AND timeEnd
    ORDER BY s.time_begin $$;

CREATE FUNCTION find_patient(birthDate date, documentNumber bigint, policyNumber text) RETURNS SETOF patient
LANGUAGE sql STABLE AS $$
    SELECT * FROM patient p
    WHERE p.birth_date = birthDate AND p.document_number = documentNumber AND p.policy_number = policyNumber $$;

-- The patient found by birth date, document and policy; none is the coded error the caller names.
CREATE FUNCTION require_patient(birthDate date, documentNumber bigint, policyNumber text, parameter text,
                                procedure text) RETURNS patient LANGUAGE plpgsql STABLE AS $$
DECLARE p patient;
BEGIN
    SELECT * INTO p FROM find_patient(birthDate, documentNumber, policyNumber);
    IF NOT FOUND THEN
        RAISE EXCEPTION '1002;%;%;patient not found;patientNotFound', parameter, procedure;
    END IF;
    RETURN p;
END $$;

CREATE FUNCTION oc_CheckPerson(lpuCode int, personBirthDate timestamp, documentNumber bigint DEFAULT NULL,
                               policyNumber text DEFAULT NULL, cardNumber text DEFAULT NULL)
RETURNS TABLE (Counter bigint, LpuIn int, LpuKind int, PersonBirthDate timestamp, FirstName text,
               LastName text, MiddleName text, DocumentNumber bigint, DocumentSeries text,
               DocumentSeriesNumber smallint, PolicyNumber text, PolicySeries text, BaseLpuCode int,
               BaseLpuName text, AreaName text, Surrogate smallint, LpuCode int, LpuName text)
LANGUAGE sql AS $$
    SELECT p.counter, p.lpu_in, l.lpu_kind, p.birth_date, p.first_name, p.last_name, p.middle_name,
           p.document_number, p.document_series, p.document_series_number, p.policy_number, p.policy_series,
           p.base_lpu_code, b.lpu_name, p.area_name, p.surrogate, l.lpu_code, l.lpu_name
    FROM patient p JOIN card c ON c.patient_counter = p.counter AND c.patient_lpu_in = p.lpu_in
         JOIN lpu l ON l.lpu_code = c.lpu_code LEFT JOIN lpu b ON b.lpu_code = p.base_lpu_code
    WHERE p.birth_date = personBirthDate::date AND (lpuCode <= 0 OR c.lpu_code = lpuCode)
      AND CASE WHEN cardNumber IS NULL
               THEN p.document_number = documentNumber AND p.policy_number = policyNumber
               ELSE c.card_number = cardNumber END
    ORDER BY l.lpu_code $$;

CREATE FUNCTION oc_CreateAppointment(schCounter bigint, schLpuIn int, fioCounter bigint, fioLpuIn int,
                                     mail text DEFAULT NULL, phone text DEFAULT NULL, location int DEFAULT 0,
                                     childrenAge int DEFAULT 18, OUT counter bigint, OUT lpuIn int)
LANGUAGE plpgsql AS $$
DECLARE s slot; p patient; age int;
BEGIN
    SELECT * INTO s FROM slot WHERE slot.counter = schCounter AND slot.lpu_in = schLpuIn FOR UPDATE;
    IF NOT FOUND THEN
        RAISE EXCEPTION '1019;@schCounter;oc_CreateAppointment;slot not found;slotNotFound';
    END IF;
    SELECT * INTO p FROM patient WHERE patient.counter = fioCounter AND patient.lpu_in = fioLpuIn;
    IF NOT FOUND THEN
        RAISE EXCEPTION '1011;@fioCounter;oc_CreateAppointment;patient not found;patientNotFound';
    END IF;
    IF slot_booker(s) IS NOT NULL THEN
        RAISE EXCEPTION '1010;@schCounter;oc_CreateAppointment;slot is taken;slotIsTaken';
    END IF;
    IF NOT s.can_sign_in OR s.availability_status < 2 OR s.time_begin < now() THEN
        RAISE EXCEPTION '1012;@schCounter;oc_CreateAppointment;slot is not open for booking;slotIsClosed';
    END IF;
    IF EXISTS (SELECT 1 FROM appointment a JOIN slot o ON o.counter = a.slot_counter AND o.lpu_in = a.slot_lpu_in
               WHERE a.patient_counter = fioCounter AND a.patient_lpu_in = fioLpuIn AND a.state IN (1, 5)
                 AND o.doctor_code = s.doctor_code AND o.time_begin::date = s.time_begin::date) THEN
        RAISE EXCEPTION '1013;@fioCounter;oc_CreateAppointment;already booked to the doctor that day;alreadyBooked';
    END IF;
    age := extract(year FROM age(s.time_begin::date, p.birth_date));
    IF s.schedule_age = 2 AND age >= childrenAge THEN
        RAISE EXCEPTION '1017;@schCounter;oc_CreateAppointment;slot is for children;slotForChildren';
    END IF;
    IF s.schedule_age = 1 AND age < childrenAge THEN
        RAISE EXCEPTION '1018;@schCounter;oc_CreateAppointment;slot is for adults;slotForAdults';
    END IF;
    INSERT INTO appointment (lpu_in, slot_counter, slot_lpu_in, patient_counter, patient_lpu_in, state,
                             created_date, email, phone, location)
    VALUES (s.lpu_in, s.counter, s.lpu_in, fioCounter, fioLpuIn, 1, now()::timestamp(0), mail, phone, location)
    RETURNING appointment.counter, appointment.lpu_in INTO counter, lpuIn;
END $$;

CREATE FUNCTION oc_RefuseAppointment(counter bigint, lpuIn int) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE appointment a SET state = 2, modify_date = now()::timestamp(0)
    WHERE a.counter = oc_RefuseAppointment.counter AND a.lpu_in = oc_RefuseAppointment.lpuIn AND a.state IN (1, 5);
    IF NOT FOUND THEN
        RAISE EXCEPTION '1002;@counter;oc_RefuseAppointment;no active appointment with this id;appointmentNotFound';
    END IF;
END $$;

-- The row every appointment list reads (GetAppointmentFromReader).
CREATE VIEW appointment_row AS
    SELECT a.patient_counter AS FioCounter, a.patient_lpu_in AS FioLpuIn, a.counter AS Counter,
           a.lpu_in AS LpuIn, a.state AS State, s.counter AS SchCounter, s.lpu_in AS SchLpuIn,
           s.time_begin AS TimeBegin, s.time_end AS TimeEnd, s.is_paid AS IsPaid, d.doctor_code AS DoctorsCode,
           d.first_name AS DoctorsFirstName, d.last_name AS DoctorsLastName, d.middle_name AS DoctorsMiddleName,
           p.post_code AS DoctorsPostCode, p.post_name AS DoctorsPostName, p.spec_code AS DoctorsSpecCode,
           l.lpu_code AS LpuCode, l.lpu_name AS LpuName, l.lpu_kind AS LpuKind, a.modify_date AS ModifyDateTime,
           s.room_number AS Room,
           (SELECT c.card_number FROM card c WHERE c.patient_counter = a.patient_counter
              AND c.patient_lpu_in = a.patient_lpu_in AND c.lpu_code = s.lpu_code ORDER BY 1 LIMIT 1) AS CardNumber,
           a.phone AS Phone, a.email AS Email
    FROM appointment a JOIN slot s ON s.counter = a.slot_counter AND s.lpu_in = a.slot_lpu_in
         JOIN doctor d ON d.doctor_code = s.doctor_code JOIN lpu l ON l.lpu_code = s.lpu_code
         JOIN LATERAL (SELECT po.* FROM doctor_post dp JOIN post po USING (post_code)
                       WHERE dp.doctor_code = s.doctor_code AND dp.lpu_code = s.lpu_code
                       ORDER BY po.post_code LIMIT 1) p ON true;

CREATE FUNCTION oc_GetAppointmentsListByLoginData(personBirthDate timestamp, documentNumber bigint,
                                                  policyNumber text, showAll boolean)
RETURNS SETOF appointment_row LANGUAGE sql AS $$
    SELECT r.* FROM appointment_row r JOIN find_patient(personBirthDate::date, documentNumber, policyNumber) p
         ON p.counter = r.FioCounter AND p.lpu_in = r.FioLpuIn
    WHERE showAll OR r.State IN (1, 5) ORDER BY r.TimeBegin $$;

CREATE FUNCTION oc_GetAppointmentFullInfo(counter bigint, lpuIn int)
RETURNS TABLE (State int, CreatedDate timestamp, Email text, Phone text, SchCounter bigint, SchLpuIn int,
               VisitStartTime timestamp, VisitRoomNumber text, IsPaid boolean, PersonCounter bigint,
               PersonLpuIn int, PersonBirthDate timestamp, PersonFirstName text, PersonLastName text,
               PersonMiddleName text, DocumentSeries text, DocumentNumber bigint, PersonPolicyNumber text,
               PersonPolicySeries text, LpuAreaName text, DoctorsCode text, DoctorsFirstName text,
               DoctorsLastName text, DoctorsMiddleName text, DoctorsPostCode int, DoctorsPostName text,
               DoctorsSpecCode int, LpuCode int, LpuName text, LpuAddress text, LpuPhone text, LpuKind int)
LANGUAGE sql AS $$
    SELECT r.State, a.created_date, a.email, a.phone, r.SchCounter, r.SchLpuIn, r.TimeBegin, r.Room, r.IsPaid,
           p.counter, p.lpu_in, p.birth_date, p.first_name, p.last_name, p.middle_name, p.document_series,
           p.document_number, p.policy_number, p.policy_series, p.area_name, r.DoctorsCode, r.DoctorsFirstName,
           r.DoctorsLastName, r.DoctorsMiddleName, r.DoctorsPostCode, r.DoctorsPostName, r.DoctorsSpecCode,
           l.lpu_code, l.lpu_name, l.address, l.contacts, l.lpu_kind
    FROM appointment_row r JOIN appointment a ON a.counter = r.Counter AND a.lpu_in = r.LpuIn
         JOIN patient p ON p.counter = a.patient_counter AND p.lpu_in = a.patient_lpu_in
         JOIN lpu l ON l.lpu_code = r.LpuCode
    WHERE r.Counter = $1 AND r.LpuIn = $2 $$;

CREATE FUNCTION oc_SurrogateMKAB(LPUCODE int, NDOC text, NPOLIS text, BIRTHDAY timestamp) RETURNS void
LANGUAGE plpgsql AS $$
DECLARE p patient;
BEGIN
    p := require_patient(BIRTHDAY::date, NDOC::bigint, NPOLIS, '@NDOC', 'oc_SurrogateMKAB');
    INSERT INTO card
    SELECT LPUCODE || '-' || p.counter, p.counter, p.lpu_in, LPUCODE
    WHERE NOT EXISTS (SELECT 1 FROM card c WHERE c.patient_counter = p.counter AND c.patient_lpu_in = p.lpu_in
                        AND c.lpu_code = LPUCODE);
END $$;

CREATE FUNCTION oc_GetTimeTableHomeCall(lpuid int)
RETURNS TABLE (Weekday int, "From" text, Till text) LANGUAGE sql AS $$
    SELECT weekday, from_time, till_time FROM home_call_hours WHERE lpu_code = lpuid ORDER BY weekday $$;

CREATE FUNCTION oc_GetHomeCallsByLpu(lpuid int, dateStart timestamp, dateEnd timestamp)
RETURNS TABLE (id_patient bigint, lpu_patient int, POSTCode int, Speccode int, DrCode text, lpucode int,
               ParentLpuCode int, "Date" timestamp, NAME text, SURNAME text, BIRTHDAY timestamp, ndoc bigint,
               SDOC text, NPOLIS text, SPOLIS text, MOB_CONTACT text, BILL_ADRES text, Status text)
LANGUAGE sql AS $$
    SELECT p.counter, p.lpu_in, po.post_code, po.spec_code, h.doctor_code, l.lpu_code, l.parent_lpu_code,
           h.visit_date, p.first_name, p.last_name, p.birth_date, p.document_number, p.document_series,
           p.policy_number, p.policy_series, p.mob_contact, h.additions, h.status
    FROM home_call h JOIN patient p ON p.counter = h.patient_counter AND p.lpu_in = h.patient_lpu_in
         JOIN lpu l ON l.lpu_code = h.lpu_code
         LEFT JOIN LATERAL (SELECT pp.* FROM doctor_post dp JOIN post pp USING (post_code)
                            WHERE dp.doctor_code = h.doctor_code ORDER BY pp.post_code LIMIT 1) po ON true
    WHERE h.lpu_code = lpuid AND h.visit_date BETWEEN dateStart AND dateEnd ORDER BY h.visit_date $$;

CREATE FUNCTION oc_CreateHomeCall(lpucode int, DATEVISIT timestamp, PatientPolicyNumber text,
                                  PatientDocumentNumber bigint, PatientBirthday timestamp, Additions text,
                                  DRCODE text DEFAULT NULL)
RETURNS TABLE (counter bigint, lpuInout int, id bigint, id_lpuin int) LANGUAGE plpgsql AS $$
DECLARE p patient;
BEGIN
    p := require_patient(PatientBirthday::date, PatientDocumentNumber, PatientPolicyNumber, '@PatientDocumentNumber', 'oc_CreateHomeCall');
    RETURN QUERY
    INSERT INTO home_call (call_lpu_in, lpu_code, doctor_code, visit_date, patient_counter, patient_lpu_in, additions)
    VALUES (lpucode, lpucode, DRCODE, DATEVISIT, p.counter, p.lpu_in, Additions)
    RETURNING call_id, call_lpu_in, call_id, call_lpu_in;
END $$;

CREATE FUNCTION oc_DeleteHomeCall(id bigint, id_lpuin int, sause_del text) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE home_call SET status = 'Canceled', cancel_cause = sause_del
    WHERE call_id = id AND call_lpu_in = id_lpuin AND status = 'Registered';
    IF NOT FOUND THEN
        RAISE EXCEPTION '1002;@id;oc_DeleteHomeCall;no registered home call with this id;homeCallNotFound';
    END IF;
END $$;

CREATE FUNCTION oc_GetHomeMedicalStaffs(lpuid int, dateStart timestamp, dateEnd timestamp)
RETURNS TABLE (POSTCode int, SPECCODE int, "Value" text, "From" text, Till text, Code text, lpucode int,
               ParentLpuCode int, lpuName text, RegisteredAt timestamp, "Date" timestamp, State text)
LANGUAGE sql AS $$
    SELECT p.post_code, p.spec_code, p.post_name, h.from_time, h.till_time, h.doctor_code, l.lpu_code,
           l.parent_lpu_code, l.lpu_name, h.registered_at, h.duty_date, h.state
    FROM home_duty h JOIN post p USING (post_code) JOIN lpu l ON l.lpu_code = h.lpu_code
    WHERE h.lpu_code = lpuid AND h.duty_date BETWEEN dateStart::date AND dateEnd::date
    ORDER BY h.duty_date, h.from_time $$;

-- Referrals, waiting list and telecon requests ----------------------------------------------------

-- States as the service's enums number them: referral New 0, Distributed 1, Canceled 2; wait New 0,
-- Canceled 1, Activated 3; telecon request Pending 0, Declined 1, Accepted 2.
CREATE TABLE referral (
    id serial PRIMARY KEY, lpu_code int REFERENCES lpu, staff_id int, target_lpu_code int REFERENCES lpu,
    type int NOT NULL, specialization_id int, patient_counter bigint, patient_lpu_in int, mkb text,
    reason text, source_lpu_card_number text, social_status_id int, benefit_id int, state int NOT NULL DEFAULT 0,
    state_cause text, reject_reason text, appointment_id bigint, created_date timestamp NOT NULL DEFAULT now()::timestamp(0),
    FOREIGN KEY (patient_counter, patient_lpu_in) REFERENCES patient);

CREATE TABLE wait (
    id serial PRIMARY KEY, lpu_code int REFERENCES lpu, patient_counter bigint, patient_lpu_in int,
    date_from timestamp, date_till timestamp, time_from timestamp, time_till timestamp, specialization_id int,
    staff_id int, weekdays text NOT NULL DEFAULT '', state int NOT NULL DEFAULT 0, reject_reason text,
    appointment_id bigint, FOREIGN KEY (patient_counter, patient_lpu_in) REFERENCES patient);

CREATE TABLE telecon_request (
    id serial PRIMARY KEY, telecon_id int NOT NULL, staff_code text, staff_lpu_code int, name text, description text,
    date_from timestamp, date_till timestamp, time_from timestamp, time_till timestamp,
    target_lpu_code int REFERENCES lpu, target_specialization_id int, target_staff_code text, reject_reason text,
    is_urgent boolean NOT NULL DEFAULT false, state int NOT NULL DEFAULT 0, registered_at timestamp NOT NULL);

-- Telecon requests are made by other systems; these are samples.
INSERT INTO telecon_request (telecon_id, staff_code, staff_lpu_code, name, description, date_from, date_till,
                             time_from, time_till, target_lpu_code, target_specialization_id, target_staff_code,
                             is_urgent, registered_at)
VALUES (7001, 'R-17', 4, 'Консультация дерматолога', 'Сыпь неясного генеза', current_date + 2, current_date + 9,
        current_date + time '10:00', current_date + time '12:00', 1, 27, 'D101', true, current_date - 1),
       (7002, 'R-18', 4, 'Консультация терапевта', 'Повторная консультация', current_date + 3, current_date + 10,
        current_date + time '14:00', current_date + time '16:00', 1, 27, NULL, false, current_date - 40);

CREATE FUNCTION spec_name(specializationId int) RETURNS text LANGUAGE sql STABLE AS $$
    SELECT post_name FROM post WHERE spec_code = specializationId ORDER BY post_code LIMIT 1 $$;

CREATE VIEW referral_row AS
    SELECT r.id AS Id, r.staff_id AS StaffId, r.lpu_code AS LpuCode, l.lpu_name AS LpuName,
           r.target_lpu_code AS TargetLpuCode, t.lpu_name AS TargetLpuName, r.specialization_id AS SpecializationId,
           spec_name(r.specialization_id) AS SpecializationName, r.type AS Type, r.reason AS Reason, r.mkb AS MKB,
           r.benefit_id AS BenefitId, r.source_lpu_card_number AS SourceLpuCardNumber,
           r.social_status_id AS SocialStatusId, p.counter AS PersonCounter, p.lpu_in AS PersonLpuIn,
           p.first_name AS PersonFirstName, p.last_name AS PersonLastName, p.middle_name AS PersonMiddleName,
           p.birth_date::timestamp AS PersonBirthDate, r.state AS State, r.state_cause AS StateCause,
           r.reject_reason AS RejectReason, a.counter AS AppointmentCounter, a.lpu_in AS AppointmentLpuIn,
           a.state AS AppointmentState, r.created_date AS CreatedDate
    FROM referral r JOIN lpu l ON l.lpu_code = r.lpu_code JOIN lpu t ON t.lpu_code = r.target_lpu_code
         JOIN patient p ON p.counter = r.patient_counter AND p.lpu_in = r.patient_lpu_in
         LEFT JOIN LATERAL (SELECT * FROM appointment WHERE counter = r.appointment_id LIMIT 1) a ON true;

CREATE FUNCTION oc_GetReferralsByLpu(lpuid int, dateStart timestamp, dateEnd timestamp)
RETURNS SETOF referral_row LANGUAGE sql AS $$
    SELECT * FROM referral_row r
    WHERE lpuid IN (r.LpuCode, r.TargetLpuCode) AND r.CreatedDate BETWEEN dateStart AND dateEnd ORDER BY r.Id $$;

CREATE FUNCTION oc_GetReferral(id int) RETURNS SETOF referral_row LANGUAGE sql AS $$
    SELECT * FROM referral_row r WHERE r.Id = $1 $$;

CREATE FUNCTION oc_CreateReferral(lpuid int, staffId int, targetLpuId int, type int, targetSpecializationId int,
                                  PatientPolicyNumber text, PatientDocumentNumber bigint, PatientBirthday timestamp,
                                  mkb text DEFAULT NULL, reason text DEFAULT NULL,
                                  sourceLpuCardNumber text DEFAULT NULL, socialStatusId int DEFAULT 0,
                                  benefitId int DEFAULT 0)
RETURNS TABLE (Id int) LANGUAGE plpgsql AS $$
DECLARE p patient;
BEGIN
    p := require_patient(PatientBirthday::date, PatientDocumentNumber, PatientPolicyNumber, '@PatientDocumentNumber', 'oc_CreateReferral');
    RETURN QUERY
    INSERT INTO referral (lpu_code, staff_id, target_lpu_code, type, specialization_id, patient_counter,
                          patient_lpu_in, mkb, reason, source_lpu_card_number, social_status_id, benefit_id)
    VALUES (lpuid, staffId, targetLpuId, oc_CreateReferral.type, targetSpecializationId, p.counter, p.lpu_in,
            oc_CreateReferral.mkb, oc_CreateReferral.reason, sourceLpuCardNumber, socialStatusId, benefitId)
    RETURNING referral.id;
END $$;

-- A referral still New goes to the given state; otherwise Result is false with the reason.
CREATE FUNCTION change_referral(referralId int, newState int, cause text, appointmentId bigint)
RETURNS TABLE (Result boolean, Reason text) LANGUAGE plpgsql AS $$
DECLARE current int;
BEGIN
    SELECT state INTO current FROM referral WHERE referral.id = referralId FOR UPDATE;
    IF NOT FOUND THEN
        RETURN QUERY SELECT false, 'Направление не найдено';
    ELSIF current <> 0 THEN
        RETURN QUERY SELECT false, 'Направление уже обработано';
    ELSIF appointmentId IS NOT NULL AND NOT EXISTS (SELECT 1 FROM appointment WHERE counter = appointmentId) THEN
        RETURN QUERY SELECT false, 'Запись не найдена';
    ELSE
        UPDATE referral SET state = newState, state_cause = cause, reject_reason = cause,
                            appointment_id = coalesce(appointmentId, referral.appointment_id)
        WHERE referral.id = referralId;
        RETURN QUERY SELECT true, NULL::text;
    END IF;
END $$;

CREATE FUNCTION oc_DeclineReferral(id int, rejectReason text DEFAULT NULL)
RETURNS TABLE (Result boolean, Reason text) LANGUAGE sql AS $$ SELECT * FROM change_referral($1, 2, $2, NULL) $$;

CREATE FUNCTION oc_DistributeReferral(id int, appointmentId bigint)
RETURNS TABLE (Result boolean, Reason text) LANGUAGE sql AS $$ SELECT * FROM change_referral($1, 1, NULL, $2) $$;

CREATE FUNCTION oc_GetAppointmentsByLpu(lpuid int, dateStart timestamp, dateEnd timestamp)
RETURNS SETOF appointment_row LANGUAGE sql AS $$
    SELECT * FROM appointment_row r WHERE r.LpuCode = lpuid AND r.TimeBegin BETWEEN dateStart AND dateEnd
    ORDER BY r.TimeBegin $$;

CREATE FUNCTION oc_CreateWait(lpuid int, PatientPolicyNumber text, PatientDocumentNumber bigint,
                              PatientBirthday timestamp, dateFrom timestamp, dateTill timestamp, timeFrom timestamp,
                              timeTill timestamp, specializationId int, staffId int, weekdays text DEFAULT '')
RETURNS TABLE (Id int) LANGUAGE plpgsql AS $$
DECLARE p patient;
BEGIN
    p := require_patient(PatientBirthday::date, PatientDocumentNumber, PatientPolicyNumber, '@PatientDocumentNumber', 'oc_CreateWait');
    RETURN QUERY
    INSERT INTO wait (lpu_code, patient_counter, patient_lpu_in, date_from, date_till, time_from, time_till,
                      specialization_id, staff_id, weekdays)
    VALUES (lpuid, p.counter, p.lpu_in, dateFrom, dateTill, timeFrom, timeTill, specializationId, staffId,
            oc_CreateWait.weekdays)
    RETURNING wait.id;
END $$;

CREATE FUNCTION oc_GetWaitsByLpu(lpuid int, dateStart timestamp, dateEnd timestamp)
RETURNS TABLE (Id int, PersonCounter bigint, PersonLpuIn int, PersonFirstName text, PersonLastName text,
               PersonMiddleName text, PersonBirthDate timestamp, DateFrom timestamp, DateTill timestamp,
               TimeFrom timestamp, TimeTill timestamp, SpecializationId int, SpecializationName text, StaffId int,
               Weekdays text, AppointmentCounter bigint, AppointmentLpuIn int, AppointmentState int, State int)
LANGUAGE sql AS $$
    SELECT w.id, p.counter, p.lpu_in, p.first_name, p.last_name, p.middle_name, p.birth_date, w.date_from,
           w.date_till, w.time_from, w.time_till, w.specialization_id, spec_name(w.specialization_id), w.staff_id,
           w.weekdays, a.counter, a.lpu_in, a.state, w.state
    FROM wait w JOIN patient p ON p.counter = w.patient_counter AND p.lpu_in = w.patient_lpu_in
         LEFT JOIN LATERAL (SELECT * FROM appointment WHERE counter = w.appointment_id LIMIT 1) a ON true
    WHERE w.lpu_code = lpuid AND w.date_from <= dateEnd AND w.date_till >= dateStart ORDER BY w.id $$;

CREATE FUNCTION oc_DeleteWait(id int, rejectReason text DEFAULT NULL) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE wait SET state = 1, reject_reason = rejectReason WHERE wait.id = oc_DeleteWait.id;
    IF NOT FOUND THEN
        RAISE EXCEPTION '1002;@id;oc_DeleteWait;wait not found;waitNotFound';
    END IF;
END $$;

CREATE FUNCTION oc_ActivateWait(id int, appointmentId bigint) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM appointment WHERE counter = appointmentId) THEN
        RAISE EXCEPTION '1002;@appointmentId;oc_ActivateWait;appointment not found;appointmentNotFound';
    END IF;
    UPDATE wait SET state = 3, appointment_id = appointmentId WHERE wait.id = oc_ActivateWait.id;
    IF NOT FOUND THEN
        RAISE EXCEPTION '1002;@id;oc_ActivateWait;wait not found;waitNotFound';
    END IF;
END $$;

CREATE FUNCTION oc_GetTeleconRequestsByLpu(lpuid int, dateStart timestamp, dateEnd timestamp)
RETURNS TABLE (Id int, TeleconId int, StaffCode text, StaffLpuCode int, Name text, Description text,
               DateFrom timestamp, DateTill timestamp, TimeFrom timestamp, TimeTill timestamp, TargetLpuCode int,
               TargetLpuName text, TargetSpecializationId int, TargetSpecializationName text,
               TargetStaffCode text, RejectReason text, IsUrgent boolean, State int, RegisteredAt timestamp)
LANGUAGE sql AS $$
    SELECT t.id, t.telecon_id, t.staff_code, t.staff_lpu_code, t.name, t.description, t.date_from, t.date_till,
           t.time_from, t.time_till, t.target_lpu_code, l.lpu_name, t.target_specialization_id,
           spec_name(t.target_specialization_id), t.target_staff_code, t.reject_reason, t.is_urgent, t.state,
           t.registered_at
    FROM telecon_request t JOIN lpu l ON l.lpu_code = t.target_lpu_code
    WHERE t.target_lpu_code = lpuid AND t.registered_at BETWEEN dateStart AND dateEnd ORDER BY t.id $$;

CREATE FUNCTION oc_AcceptTeleconRequest(id int) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE telecon_request SET state = 2 WHERE telecon_request.id = oc_AcceptTeleconRequest.id;
    IF NOT FOUND THEN
        RAISE EXCEPTION '1002;@id;oc_AcceptTeleconRequest;telecon request not found;teleconRequestNotFound';
    END IF;
END $$;

CREATE FUNCTION oc_DeclineTeleconRequest(id int, reason text DEFAULT NULL) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE telecon_request SET state = 1, reject_reason = reason WHERE telecon_request.id = oc_DeclineTeleconRequest.id;
    IF NOT FOUND THEN
        RAISE EXCEPTION '1002;@id;oc_DeclineTeleconRequest;telecon request not found;teleconRequestNotFound';
    END IF;
END $$;

-- For the LorneTra libraries' example (examples/LibraryExample) ------------------------------------

CREATE TABLE dictionary_value (id serial PRIMARY KEY, parent_id int, code text, value text NOT NULL);
INSERT INTO dictionary_value (parent_id, code, value) VALUES (NULL, 'T', 'Терапия'), (1, 'T1', 'Участковая терапия'),
    (NULL, 'S', 'Хирургия');

CREATE FUNCTION usp_GetDictionaryValues() RETURNS TABLE (Id int, ParentId int, Code text, "Value" text)
    LANGUAGE sql AS $$ SELECT id, parent_id, code, value FROM dictionary_value ORDER BY id $$;

CREATE FUNCTION usp_AddDictionaryValue(value text DEFAULT NULL) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    IF coalesce(value, '') = '' THEN
        RAISE EXCEPTION '1001;@value;usp_AddDictionaryValue;value is empty;valueIsEmpty';
    END IF;
    INSERT INTO dictionary_value (code, value) VALUES ('V' || (SELECT count(*) + 1 FROM dictionary_value), value);
END $$;
