using System.Collections.Generic;

namespace PELTANIX.VUE.Common.Entities
{
	#region BaseEntity CLASS
	/// <summary>
	/// Base of the entities; carries data that has no property of its own as key/value pairs.
	/// </summary>
	public class BaseEntity
	{
		public List<AdditionalData> AdditionalDataList { get; set; } = new List<AdditionalData>();
	}
	#endregion

	#region AdditionalData CLASS
	/// <summary>
	/// One key/value pair of an entity's additional data.
	/// </summary>
	public class AdditionalData
	{
		public string Key { get; set; }
		public string Value { get; set; }
	}
	#endregion
}
