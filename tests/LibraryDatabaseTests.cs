using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LibraryExample;
using LorneTra.GeneralScope.DB;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The LorneTra.GeneralScope.DB calls against the SQL Server stand-in.
    /// </summary>
    [Collection("library")]
    public class LibraryDatabaseTests
    {
        static readonly string ConnectionString = ConfigurationManager.ConnectionStrings["MainDB"].ConnectionString;
        /// <summary>
        /// SqlConnectionStringBuilder takes the host,port form for DataSource; nothing is expected
        /// to listen on port 1.
        /// </summary>
        static readonly string Nowhere = new SqlConnectionStringBuilder(ConnectionString) { DataSource = "127.0.0.1,1", ConnectTimeout = 1 }.ConnectionString;

        [Fact]
        public void AvailabilityIsTrueOnTheDatabaseAndFalseWhereNothingListens()
        {
            // The first argument of CheckDbAvailability is passed as 1 in both the positive and
            // the negative case.
            Assert.True(DataBaseAvailabilityChecker.CheckDbAvailability(1, ConnectionString));
            Assert.True(DataBaseAvailabilityChecker.CheckDbAvailabilityCompact("System.Data.SqlClient", ConnectionString));
            Assert.False(DataBaseAvailabilityChecker.CheckDbAvailabilityCompact("System.Data.SqlClient", Nowhere));
            Assert.False(DataBaseAvailabilityChecker.CheckDbAvailability(1, Nowhere));
        }

        [Fact]
        public void VersionIsCompatibleOnlyWhenEqual()
        {
            // Only the exact string 1.0.0 matches; 1.0 fails, and an unreachable server also reads
            // as incompatible rather than throwing.
            Assert.True(DataBaseAvailabilityChecker.IsDatabaseVersionCompatible(ConnectionString, "1.0.0"));
            Assert.False(DataBaseAvailabilityChecker.IsDatabaseVersionCompatible(ConnectionString, "1.0"));
            Assert.False(DataBaseAvailabilityChecker.IsDatabaseVersionCompatible(Nowhere, "1.0.0"));
        }

        [Fact]
        public void DalIsCachedPerTypeAndRebuiltWhenItsConnectionStringWasEmpty()
        {
            // A blank string gives a DAL whose IsConsistentState is false; once a real string is
            // set the next call must build a fresh instance instead of returning that cached one,
            // and later calls return the same fresh instance.
            Dal.ConnectionString = " ";
            ExampleDal empty = Dal.GetDataAccessLayer<ExampleDal>();
            Assert.False(empty.IsConsistentState);
            Dal.ConnectionString = ConnectionString;
            ExampleDal dal = Dal.GetDataAccessLayer<ExampleDal>();
            Assert.NotSame(empty, dal);
            Assert.Same(dal, Dal.GetDataAccessLayer<ExampleDal>());
            // A DAL type with no constructor taking a connection string cannot be built by
            // GetDataAccessLayer, which must surface as DataAccessLayerException.
            Assert.Throws<DataAccessLayerException>(() => Dal.GetDataAccessLayer<NoStringConstructorDal>());
        }

        [Fact]
        public void CodedErrorBecomesItsTypedExceptionAndTheTransactionIsRolledBack()
        {
            var dal = new ExampleDal(ConnectionString);
            // An empty value is expected to make the database raise coded error 1001, reaching the
            // caller as DBArgumentEmptyException with that code and message; the dictionary read
            // afterwards proves no row with the first argument as its Value was left behind.
            var error = Assert.Throws<DBArgumentEmptyException>(() => dal.AddDictionaryValues("Неврология", ""));
            Assert.Equal(1001, error.ErrorCode);
            Assert.Equal("value is empty", error.Message);
            Assert.DoesNotContain(dal.GetDictionary(), v => v.Value == "Неврология");
        }

        [Fact]
        public void DictionaryRowsAreReadAndFieldsFound()
        {
            var values = new ExampleDal(ConnectionString).GetDictionary();
            // Rows come back in the order the procedure returns them; row 0 is a root with no
            // parent and row 1 sits under parent id 1.
            Assert.Equal(new[] { "T", "T1", "S" }, values.Take(3).Select(v => v.Code).ToArray());
            Assert.Null(values[0].ParentId);
            Assert.Equal(1, values[1].ParentId);
            Assert.Equal("Участковая терапия", values[1].Value);

            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                var command = new SqlCommand("usp_GetDictionaryValues", conn) { CommandType = CommandType.StoredProcedure };
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // HasField answers for column names of the current result set; a name
                    // containing a quote, which is no column, answers false.
                    Assert.True(reader.HasField("ParentId"));
                    Assert.False(reader.HasField("Parent'Id"));
                }
            }
        }

        /// <summary>
        /// Has only a parameterless constructor passing null to the base, the shape the cache test
        /// expects GetDataAccessLayer to reject.
        /// </summary>
        public class NoStringConstructorDal : DataAccessLayerBase
        {
            public NoStringConstructorDal() : base(null)
            {
            }
        }
    }
}
