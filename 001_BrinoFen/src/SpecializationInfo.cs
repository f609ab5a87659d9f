using System;
using System.Runtime.Serialization;

namespace BrinoFen
{
    /// <summary>
    /// Содержит информацию о специализации специалиста
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class SpecializationInfo
    {
        /// <summary> Идентификатор специализации </summary>
        [DataMember(Name = "Id", Order = 1)]
        public int Id { get; set; }

        /// <summary>
        /// Код специализации
        /// </summary>
        [DataMember(Name = "Code", Order = 2)]
        public string Code { get; set; }

        /// <summary> Специализация </summary>
        [DataMember(Name = "Value", Order = 3)]
        public string Value { get; set; }

        /// <summary>
        /// Code, a space, then Value; a null Code leaves a leading space.
        /// </summary>
        public string FullValue { get { return string.Format("{0} {1}", Code, Value); } }

        /// <summary>
        /// Omitted from the output when it is 0.
        /// </summary>
        [DataMember(Name = "SpecCode", Order = 4, EmitDefaultValue = false)]
        public int SpecCode { get; set; }
    }
}
