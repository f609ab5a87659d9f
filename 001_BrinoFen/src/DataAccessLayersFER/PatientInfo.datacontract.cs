using System;
using System.Web;
using System.Runtime.Serialization;

namespace BrinoFen.DataAccessLayersFER
{
    /// <summary>
    /// Адрес
    /// </summary>
    [Serializable()]
    [DataContract(Namespace = "")]
    public class Address
    {
        /// <summary>
        /// Почтовый код
        /// </summary>
        [DataMember(Name = "PostCode", Order = 1)]
        public string PostCode { get; set; }

        /// <summary>
        /// Регион
        /// </summary>
        [DataMember(Name = "RegionId", Order = 2)]
        public int RegionId { get; set; }

        /// <summary>
        /// Город
        /// </summary>
        [DataMember(Name = "CityId", Order = 3)]
        public int CityId { get; set; }

        /// <summary>
        /// Улица
        /// </summary>
        [DataMember(Name = "StreetId", Order = 4)]
        public int StreetId { get; set; }

        /// <summary>
        /// Дом
        /// </summary>
        [DataMember(Name = "House", Order = 5)]
        public string House { get; set; }

        /// <summary>
        /// Квартира
        /// </summary>
        [DataMember(Name = "Flat", Order = 6)]
        public string Flat { get; set; }
    }
}
