using System;

namespace BrinoFen
{
    /// <summary>
    /// Separate unit of an institution; ParentId holds the Id of the owning institution.
    /// </summary>
    [Serializable]
    public class LpuUnitInfo
    {
        /// <summary>
        /// ИД обособленного ЛПУ
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// ИД родительского ЛПУ
        /// </summary>
        public int ParentId { get; set; }

        /// <summary>
        /// Имя обособленного ЛПУ
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Адрес обособленного ЛПУ
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Контактная информация об обособленном ЛПУ
        /// </summary>
        public string ContactInfo { get; set; }
    }
}
