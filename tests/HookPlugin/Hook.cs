using System.ComponentModel.Composition;

namespace HookPlugin
{
	/// <summary>
	/// Exports the contract "Hook" once and "TwiceHook" twice, so that a single import of the latter
	/// cannot be composed.
	/// </summary>
	public class Hook
	{
		[Export("Hook")]
		public string Name { get { return "HookPlugin"; } }

		[Export("TwiceHook")]
		public string First { get { return "first"; } }

		[Export("TwiceHook")]
		public string Second { get { return "second"; } }
	}
}
