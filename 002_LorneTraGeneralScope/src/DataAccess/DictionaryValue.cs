namespace LorneTra.GeneralScope.DataAccess
{
    /// <summary>
    /// Lookup-list entry with an int Id, as read from a dictionary row.
    /// </summary>
    public class DictionaryValue
    {
        public int Id { get; set; }

        public int? ParentId { get; set; }

        public string Value { get; set; }

        public string Code { get; set; }
    }
}
