namespace PELTANIX.VUE.Common.Entities
{
	#region CategoryType ENUM
	/// <summary>
	/// Kind of a user-defined field category.
	/// </summary>
	public enum CategoryType
	{
		ENTITY
	}
	#endregion
}
