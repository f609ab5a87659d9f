/*
 * Runs the LorneTra database helpers in turn against one connection string and prints each result:
 * the availability and version checks, a cached data-access object, an insert that fails part-way,
 * and a round trip of a Guid-keyed dictionary value through XML.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using LorneTra.GeneralScope.DataAccess;
using LorneTra.GeneralScope.DB;

namespace LibraryExample
{
    /// <summary>
    /// Runs the LorneTra libraries' calls against the SQL Server stand-in (bash stubs/start.sh)
    /// and prints what each returns.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string connectionString = args.Length > 0 ? args[0]
                : "Data Source=127.0.0.1,14330;Initial Catalog=polyclinic_2010;User ID=mis;Password=mis";
            // Keeps the other settings but points at port 1 with a 2-second connect timeout, so
            // the third check shows its failure result quickly.
            string nowhere = new SqlConnectionStringBuilder(connectionString) { DataSource = "127.0.0.1,1", ConnectTimeout = 2 }.ConnectionString;

            Console.WriteLine("CheckDbAvailability: " + DataBaseAvailabilityChecker.CheckDbAvailability(1, connectionString));
            Console.WriteLine("CheckDbAvailabilityCompact: " + DataBaseAvailabilityChecker.CheckDbAvailabilityCompact("System.Data.SqlClient", connectionString));
            Console.WriteLine("CheckDbAvailability where nothing listens: " + DataBaseAvailabilityChecker.CheckDbAvailability(1, nowhere));
            Console.WriteLine("IsDatabaseVersionCompatible 1.0.0: " + DataBaseAvailabilityChecker.IsDatabaseVersionCompatible(connectionString, "1.0.0"));
            Console.WriteLine("IsDatabaseVersionCompatible 2.0.0: " + DataBaseAvailabilityChecker.IsDatabaseVersionCompatible(connectionString, "2.0.0"));

            Dal.ConnectionString = connectionString;
            ExampleDal dal = Dal.GetDataAccessLayer<ExampleDal>();
            // Prints whether a second request for the same type gives back the very same instance.
            Console.WriteLine("Same cached DAL: " + ReferenceEquals(dal, Dal.GetDataAccessLayer<ExampleDal>()));
            foreach (DictionaryValue value in dal.GetDictionary())
                Console.WriteLine("  {0} {1} parent={2} {3}", value.Id, value.Code, value.ParentId, value.Value);
            try
            {
                // The empty second value fails after Кардиология has already been added in the
                // same transaction.
                dal.AddDictionaryValues("Кардиология", "");
            }
            catch (DataAccessLayerException ex)
            {
                Console.WriteLine("{0}: {1} (code {2}, key {3})", ex.GetType().Name, ex.Message, ex.ErrorCode, ex.LocalizationKey);
            }
            // Prints True only if the failure also undid the first insert, so no Кардиология row
            // is left.
            Console.WriteLine("Rolled back: " + !dal.GetDictionary().Any(v => v.Value == "Кардиология"));

            // Code and Value contain characters that XML must escape, and Cyrillic text, so the
            // round trip tests escaping as well as every field.
            var guidValue = new DictionaryGuidValue { Id = Guid.NewGuid(), ParentId = Guid.NewGuid(), Code = "T<1>", Value = "Терапия \"взрослая\"", ChildrenCount = 2 };
            string xml = guidValue.ToXml();
            Console.WriteLine(xml);
            Console.WriteLine("Round trip equal: " + guidValue.Equals(DictionaryGuidValue.ParseXml(xml)));
        }
    }
}
