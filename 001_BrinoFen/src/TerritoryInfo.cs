/*
 * Serializable territory record: a territory number, three region numbers, short and full names,
 * an OKATO code with its mask, and a TerritoryType. It has no behavior.
 */
using System;

namespace BrinoFen
{
    /// <summary>
    /// Содержит данные о территории
    /// </summary>
    [Serializable]
    public class TerritoryInfo
    {
        public int Territory { get; set; }
        public int Region1 { get; set; }
        public int Region2 { get; set; }
        public int Region3 { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Okato { get; set; }
        public string OkatoMask { get; set; }
        public TerritoryType TerritoryType { get; set; }
    }
}
