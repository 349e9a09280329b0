namespace PELTANIX.VUE.Common.Entities
{
	#region BrokenRule CLASS
	/// <summary>
	/// A custom rule that an entity breaks.
	/// </summary>
	public class BrokenRule
	{
		public string RuleName { get; set; }
		public string Description { get; set; }
	}
	#endregion
}
