using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using LorneTra.GeneralScope;

namespace BrinoFen
{
	/// <summary>
	/// Содержит информацию о ЛПУ.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "")]
	public class LpuInfo : IDataProviderInfoComprising
	{
		/// <summary>
		/// Never assigned anything but null, so DataProviderInfo below always returns null for
		/// instances built here.
		/// </summary>
		private readonly DataProviderInfo _providerInfo;
		public LpuInfo()
		{
			_providerInfo = null;
		}

        public enum LpuLabels
        {
            Normal,
            NoStaffAvailableForVisit,
            NoInternetTalons,
            IsExternalResource,
            ServerNotAvailable
        }

		public enum CreateTimeCard
		{
			None,

			/// <summary>
			/// The EnumMember values fix the wire names, so renaming these members does not change
			/// what clients receive.
			/// </summary>
			[EnumMember(Value = "NotAvailable")]
			NotAvailable,

			[EnumMember(Value = "Normal")]
			Normal
		}

		/// <summary> Тип учреждения
		/// </summary>
		public enum LpuKind
		{
			/// <summary>
			/// Zero is the enum default, so an LpuInfo whose Kind was never set reads as
			/// NotAvailable; with EmitDefaultValue off it is also left out of the serialized
			/// output.
			/// </summary>
			NotAvailable = 0,

			/// <summary>
			/// Поликлиника
			/// </summary>
			Polyclinic,

			/// <summary>
			/// Диспансер
			/// </summary>
			Dispanser,

			/// <summary>
			/// Централизованная регистратура без расписания
			/// </summary>
			HeadWithoutSchedule,

			/// <summary>
			/// ЛПУ ведет расписание
			/// </summary>
			HeadLpuWithSchedule,

			/// <summary>
			/// В диспансере ведется расписание
			/// </summary>
			HeadDispanserWithSchedule,

            /// <summary>
            /// Специализированный центр
            /// </summary>
            Reference
		}

		/// <summary>
		/// Идентификатор ЛПУ в ИСЗЛ
		/// </summary>
		[DataMember(Name = "Id", Order = 1)]
		public int Id { get; set; }

		/// <summary>
		/// Код ЛПУ в выгрузке кодификаторов
		/// </summary>
		[DataMember(Name = "Code", Order = 2)]
		public int Code { get; set; }

		/// <summary>
		/// Полное название ЛПУ
		/// </summary>
		[DataMember(Name = "FullName", Order = 3)]
		public string FullName { get; set; }

		/// <summary>
		/// Сокращенное название ЛПУ
		/// </summary>
		[DataMember(Name = "ShortName", Order = 4, EmitDefaultValue = false)]
		public string ShortName { get; set; }

		/// <summary>
		/// Описание МУ
		/// </summary>
		[DataMember(Name = "LpuDescription", Order = 5, EmitDefaultValue = false)]
		public string LpuDescription { get; set; }

		/// <summary>
		/// Адрес ЛПУ
		/// </summary>
		[DataMember(Name = "LpuAddress", Order = 6, EmitDefaultValue = false)]
		public string LpuAddress { get; set; }

		/// <summary>
		/// Контактная информация о ЛПУ
		/// </summary>
		[DataMember(Name = "ContactInfo", Order = 7, EmitDefaultValue = false)]
		public string ContactInfo { get; set; }

		/// <summary>
		/// Сайт более подробной информации ЛПУ
		/// </summary>
		[DataMember(Name = "LpuWebSite", Order = 8, EmitDefaultValue = false)]
		public string LpuWebSite { get; set; }

		/// <summary>
		/// Тип ЛПУ - Поликлиника, Диспансер, Централизованная регистратура
		/// </summary>
		[DataMember(Name = "Kind", Order = 9, EmitDefaultValue = false)]
		public LpuKind Kind { get; set; }

		/// <summary>
		/// Идентификатор ЛПУ в ИСЗЛ
		/// </summary>
		[DataMember(Name = "ParentLpuId", Order = 10, EmitDefaultValue = false)]
		public int ParentLpuId { get; set; }

		/// <summary>
		/// Имеет родительскую ЛПУ
		/// </summary>
		[DataMember(Name = "HasParentLpu", Order = 11, EmitDefaultValue = false)]
		public bool HasParentLpu { get; set; }

		/// <summary>
		/// Уровень вложенности
		/// </summary>
		[DataMember(Name = "NestingLevel", Order = 12, EmitDefaultValue = false)]
		public int NestingLevel { get; set; }

        /// <summary>
        /// Группа ЛПУ - Поликлиника, Стоматологя и т.д.
        /// </summary>
        [DataMember(Name = "Group", Order = 9, EmitDefaultValue = false)]
        public LpuGroup Group { get; set; }

		/// <summary>
		/// Group and Feedback share Order 9 with Kind; members with equal Order are serialized
		/// alphabetically by name, so the emitted order is Feedback, Group, Kind.
		/// </summary>
		[DataMember(Name = "Feedback", Order = 9, EmitDefaultValue = false)]
		public string Feedback { get; set; }

        /// <summary>
        /// Ярлык, отмечающий непредоставление услуги, или недоступность
        /// </summary>
        [DataMember(Name = "Label", EmitDefaultValue = false)]
        public LpuLabels Label { get; set; }

        /// <summary>
        /// Код ОКАТО учреждения
        /// </summary>
        [DataMember(Name = "Okato", EmitDefaultValue = false)]
        public string Okato { get; set; }

        /// <summary>
        /// Другие коды ОКАТО учреждения
        /// </summary>
        [DataMember(Name = "OtherOkato", EmitDefaultValue = false)]
        public string[] OtherOkato { get; set; }

        /// <summary>
        /// Members with no Order, such as Label, Okato, OtherOkato and this one, are serialized
        /// before all ordered members.
        /// </summary>
        [DataMember(Name = "DataProviderName", EmitDefaultValue = false)]
        public string DataProviderName { get; set; }

        /// <summary>
        /// Прикладной список обълатей
        /// </summary>
        [DataMember(Name = "Areas", EmitDefaultValue = false)]
        [XmlArrayItem("Area")]
        public System.Collections.Generic.List<AreaInfo> Areas { get; set; }

        /// <summary>
        /// Not a DataMember, so it is never sent over the data contract.
        /// </summary>
        public string Details { get; set; }

		[DataMember(Name = "IsCreateAmbCard", EmitDefaultValue = false)]
		public CreateTimeCard IsCreateAmbCard { get; set; }

		/// <summary>
		/// Read-only and not a DataMember; it returns the field fixed in the constructor.
		/// </summary>
		public DataProviderInfo DataProviderInfo
		{
			get { return _providerInfo; }
		}
	}
}
