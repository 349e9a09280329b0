/*
 * Checks that a BaseBusiness key is split into instance and workflow keys and that data calls
 * follow the instance's own connection variable. It also checks MEF composition of a subclass's
 * imports from the plugin folder named after the instance key: a found export fills the import, a
 * missing folder leaves it null silently, and a failed composition leaves it null and writes an
 * error.
 */
using System;
using System.IO;
using System.ComponentModel.Composition;

using Xunit;

namespace PELTANIX.VUE.Common.Business.Tests
{
	public class BaseBusinessTests
	{
		/// <summary>A caller's subclass with one hook.</summary>
		public class HookedBusiness : BaseBusiness
		{
			public HookedBusiness(string appInstanceKey) : base(appInstanceKey) { }

			/// <summary>
			/// Filled by HookPlugin's single "Hook" export, which returns "HookPlugin".
			/// </summary>
			[Import("Hook")]
			public string Hook { get; set; }
		}

		/// <summary>A subclass whose single import finds two exports in bin/Sales/.</summary>
		public class TwiceHookedBusiness : BaseBusiness
		{
			public TwiceHookedBusiness(string appInstanceKey) : base(appInstanceKey) { }

			/// <summary>
			/// HookPlugin exports "TwiceHook" twice, so this single import cannot be composed.
			/// </summary>
			[Import("TwiceHook")]
			public string Hook { get; set; }
		}

		/// <summary>
		/// "Sales_Workflow" keeps both parts, "Sales" gains "_Workflow" for the workflow key, and
		/// an empty key stays empty in both.
		/// </summary>
		[Theory]
		[InlineData("Sales_Workflow", "Sales", "Sales_Workflow")]
		[InlineData("Sales", "Sales", "Sales_Workflow")]
		[InlineData("", "", "")]
		public void KeyIsSplitIntoInstanceAndWorkflowKeys(string strKey, string strInstanceKey, string strWorkflowKey)
		{
			CommonBLL bll = new CommonBLL(strKey);

			Assert.Equal(strInstanceKey, bll.AppInstanceKey);
			Assert.Equal(strWorkflowKey, bll.WorkflowAppInstanceKey);
		}

		[Fact]
		public void DataCallsGoToTheInstancesDatabase()
		{
			// Only the routed schema holds a Routing row, so the unrouted call below must return
			// null.
			TestDatabase.Scalar("CREATE SCHEMA IF NOT EXISTS routed; DROP TABLE IF EXISTS routed.nlog_configuration;"
				+ " CREATE TABLE routed.nlog_configuration (LIKE public.nlog_configuration INCLUDING ALL);"
				+ " INSERT INTO routed.nlog_configuration VALUES ('Routing', @level)", ("level", "Trace"));
			// Search Path makes the unqualified nlog_configuration resolve to
			// routed.nlog_configuration.
			Environment.SetEnvironmentVariable("VUE_CONNECTION_Routed", TestDatabase.ConnectionString + ";Search Path=routed");
			try
			{
				Assert.Equal("Trace", new CommonBLL("Routed_Workflow").GetNLogConfigurationLevel("Routing"));
				Assert.Null(new CommonBLL("Unrouted").GetNLogConfigurationLevel("Routing"));
			}
			finally
			{
				// Cleared in finally so that later tests fall back to VUE_CONNECTION even when an
				// assertion fails.
				Environment.SetEnvironmentVariable("VUE_CONNECTION_Routed", null);
			}
		}

		[Theory]
		[InlineData("Sales")]
		[InlineData("Sales_Workflow")]
		public void PluginInKeyFolderFillsImport(string strKey)
		{
			Assert.Equal("HookPlugin", new HookedBusiness(strKey).Hook);
		}

		[Fact]
		public void WithoutKeyFolderImportStaysNullAndNothingIsLogged()
		{
			// There is no Purchasing folder, so nothing is composed and standard error stays
			// empty.
			string strLog = CaptureStandardError(() => Assert.Null(new HookedBusiness("Purchasing").Hook));

			Assert.Equal(string.Empty, strLog);
		}

		[Fact]
		public void FailedCompositionLeavesImportNullAndIsLogged()
		{
			string strLog = CaptureStandardError(() => Assert.Null(new TwiceHookedBusiness("Sales").Hook));

			Assert.Contains("PELTANIX_MEF_ERROR_LOGGER", strLog);
		}

		/// <summary>
		/// Console.Error is swapped for the whole process and restored in finally; this relies on
		/// the assembly-wide setting that turns off parallel tests.
		/// </summary>
		private static string CaptureStandardError(Action action)
		{
			TextWriter twError = Console.Error;
			StringWriter swError = new StringWriter();
			Console.SetError(swError);
			try
			{
				action();
			}
			finally
			{
				Console.SetError(twError);
			}
			return swError.ToString();
		}
	}
}
