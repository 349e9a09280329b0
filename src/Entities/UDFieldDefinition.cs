namespace PELTANIX.VUE.Common.Entities
{
	#region UDFieldDefinition CLASS
	/// <summary>
	/// User-defined fields of an entity; each field comes back as additional data.
	/// </summary>
	public class UDFieldDefinition : BaseEntity
	{
	}
	#endregion
}
