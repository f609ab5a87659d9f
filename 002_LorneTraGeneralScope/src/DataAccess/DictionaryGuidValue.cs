/*
 * Holds one dictionary entry keyed by a Guid, with a parent Guid, display text, code and child
 * count. XmlSerializer can write it as attributes, or it can be written by hand through ToXml and
 * read back through ParseXml. ToXml writes a single DictionaryValue element, and ParseXml reads
 * the same attribute names back from the document's first child node, so the two must keep those
 * names in step. Ordering uses only Value; equality uses Id, Value, Code and ParentId; hashing
 * uses only Id.
 */
using System;
using System.Security;
using System.Xml;
using System.Xml.Serialization;

namespace LorneTra.GeneralScope.DataAccess
{
    [Serializable]
    [XmlType]
    public class DictionaryGuidValue : IComparable<DictionaryGuidValue>, IComparable
    {
        /// <summary>
        /// Placeholder entry with a Guid.Empty Id, an empty Code and a loading message as Value, to
        /// show while real entries are being fetched.
        /// </summary>
        public static readonly DictionaryGuidValue LoadingDictionaryGuidValue = new DictionaryGuidValue
        {
            Id = Guid.Empty,
            Value = "Загрузка данных...",
            Code = string.Empty
        };

        /// <summary>
        /// Returns the same shared instance on every call, so callers can recognise it by reference
        /// or by its Guid.Empty Id.
        /// </summary>
        public static DictionaryGuidValue Loading
        {
            get { return LoadingDictionaryGuidValue; }
        }

        [XmlAttribute]
        public Guid Id { get; set; }

        [XmlAttribute]
        public Guid ParentId { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public string Code { get; set; }

        /// <summary>
        /// Has no XmlAttribute, so XmlSerializer writes it as a child element, while ToXml writes
        /// it as an attribute.
        /// </summary>
        public int ChildrenCount { get; set; }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as DictionaryGuidValue);
        }

        /// <summary>
        /// Orders by Value alone, with nulls first. A null Value gives 0 against a null other or a
        /// null other.Value, and -1 against a non-null one. A non-null Value gives 1 against a null
        /// other or null other.Value. Otherwise string.CompareTo gives a culture-sensitive order.
        /// </summary>
        public int CompareTo(DictionaryGuidValue other)
        {
            if (Value == null)
            {
                if (other == null || other.Value == null)
                    return 0;
            }
            if (Value == null && other != null && other.Value != null)
                return -1;
            if (Value != null)
            {
                if (other == null || other.Value == null)
                    return 1;
            }
            return Value.CompareTo(other.Value);
        }

        public override string ToString()
        {
            return Value;
        }

        public bool Equals(DictionaryGuidValue obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // ChildrenCount is not compared, so two entries that differ only in child count are
            // equal.
            return obj.Id.Equals(Id) && Equals(obj.Value, Value) && Equals(obj.Code, Code) && obj.ParentId.Equals(ParentId);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so an instance of a derived type is never equal to a
            // base instance.
            if (obj.GetType() != typeof(DictionaryGuidValue)) return false;
            return Equals((DictionaryGuidValue)obj);
        }

        public override int GetHashCode()
        {
            // Hashing only Id stays consistent with Equals, because equal entries always share the
            // same Id.
            return Id.GetHashCode();
        }

        public static DictionaryGuidValue ParseXml(string xmlValue)
        {
            if (xmlValue.IsEmptyWithTrim())
                return null;

            var xDoc = new XmlDocument();
            // Turns off resolution of external DTDs and entities while the string is loaded.
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xmlValue);
            if (!xDoc.HasChildNodes)
                return null;

            // Malformed id, parentId or childrenCount text makes the Guid constructor or int.Parse
            // throw. The element name is not checked.
            var dictValue = new DictionaryGuidValue
                                {
                                    Id = new Guid(xDoc.ChildNodes[0].GetAttributeOrDefaultValue("id")),
                                    ParentId = new Guid(xDoc.ChildNodes[0].GetAttributeOrDefaultValue("parentId")),
                                    Code = xDoc.ChildNodes[0].GetAttributeOrDefaultValue("code"),
                                    Value = xDoc.ChildNodes[0].GetAttributeOrDefaultValue("value"),
                                    ChildrenCount = int.Parse(xDoc.ChildNodes[0].GetAttributeOrDefaultValue("childrenCount"))
                                };
            return dictValue;
        }

        public string ToXml()
        {
            // Guids print in the default hyphenated form, which new Guid parses back. Escaping
            // turns a Value of a&b into a&amp;b, which LoadXml restores to a&b.
            return string.Format(@"<DictionaryValue id=""{0}"" value=""{1}"" code=""{2}"" parentId=""{3}"" childrenCount=""{4}""/>",
                                 Id,
                                 SecurityElement.Escape(Value),
                                 SecurityElement.Escape(Code),
                                 ParentId,
                                 ChildrenCount);
        }
    }
}
