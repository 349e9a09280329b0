using System;
using System.IO;
using System.Reflection;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

using PELTANIX.Common.Logging;

namespace PELTANIX.VUE.Common.Business
{
	#region BaseBusiness CLASS
	/// <summary>
	/// Base for business classes that need per-instance plug-ins. Every constructor composes MEF
	/// imports on the derived instance, so a subclass's [Import] members are filled before its own
	/// constructor body runs.
	/// </summary>
	public abstract class BaseBusiness
	{
		#region MEF RELATED FIELDS
		private CompositionContainer _container;
		internal const string PELTANIX_MEF_INFO_LOGGER = "PELTANIX_MEF_INFO_LOGGER";
		internal const string PELTANIX_MEF_ERROR_LOGGER = "PELTANIX_MEF_ERROR_LOGGER";
		#endregion

		#region CONSTRUCTORS
		string _appInstanceKey = string.Empty;
		string _workflowAppInstanceKey = string.Empty;
		public string AppInstanceKey
		{
			get { return _appInstanceKey; }
		}
		public string WorkflowAppInstanceKey
		{
			get { return _workflowAppInstanceKey; }
		}
		public string CultureCode { get; private set; }

		public BaseBusiness() : this(string.Empty, string.Empty) { }

		public BaseBusiness(string appInstanceKey)
			: this(appInstanceKey, string.Empty)
		{ }

		public BaseBusiness(string appInstanceKey, string cultureCode)
		{
			CultureCode = cultureCode;

			// A key containing "_Workflow" is split into a plain key with that text removed and
			// the full workflow key, e.g. "Sales_Workflow" gives "Sales" and "Sales_Workflow". A
			// plain key gets "_Workflow" appended; an empty key leaves both empty.
			if (!string.IsNullOrEmpty(appInstanceKey) && appInstanceKey.Contains("_Workflow"))
			{
				_appInstanceKey = appInstanceKey.Replace("_Workflow", "");
				_workflowAppInstanceKey = appInstanceKey;
			}
			else
			{
				_appInstanceKey = appInstanceKey;
				_workflowAppInstanceKey = string.IsNullOrEmpty(appInstanceKey) ? string.Empty : (appInstanceKey + "_Workflow");
			}

			// Plug-ins are looked up by the plain key, never the workflow key, so both forms of an
			// instance load the same folder.
			ResolveExternalHooks(_appInstanceKey);
		}
		#endregion



		#region MEF RELATED METHODS
		/// <summary>
		/// This method resolves external hooks injected as a part of the BLL hook injection mechanism. If you need any hooks to be loaded,
		/// inside your calling behavioral class, create a field and an export property as shown below and PELTANIX MEF Container will take care
		/// of loading the required external settings for you.
		/// [Import]
		/// internal IMyCustomLogging myCustomLogging { get; set; }
		/// </summary>
		/// <param name="appInstanceKey">The app instance for which we have to look up external assemblies</param>
		private void ResolveExternalHooks(string appInstanceKey)
		{
			string strExternalAssemblyResolutionPath = string.Empty;

			try
			{
				AggregateCatalog catalog = new AggregateCatalog();
				catalog.Catalogs.Add(new AssemblyCatalog(GetType().Assembly));
				// An empty key loads from the shared bin folder; otherwise from bin/<key>/. A null
				// key takes the else branch, since null is not equal to the empty string.
				if (appInstanceKey == string.Empty)
					strExternalAssemblyResolutionPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin");
				else
					strExternalAssemblyResolutionPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", appInstanceKey);
				// Without the folder, no container is built and imports stay unset, so callers
				// must handle null hooks.
				if (Directory.Exists(strExternalAssemblyResolutionPath))
				{
					catalog.Catalogs.Add(new DirectoryCatalog(strExternalAssemblyResolutionPath));
					_container = new CompositionContainer(catalog);
					_container.ComposeParts(this);
				}
			}
			catch (System.Reflection.ReflectionTypeLoadException mefReflectionTypeLoadException)
			{
				Exception[] exceptions = mefReflectionTypeLoadException.LoaderExceptions;
				string exceptionMessage = string.Empty;
				foreach (Exception exception in exceptions)
					exceptionMessage = exceptionMessage + exception.Message + Environment.NewLine + exception.StackTrace + Environment.NewLine;
				LogUtilityManager.Error(exceptionMessage, PELTANIX_MEF_ERROR_LOGGER);
				LogUtilityManager.Error(mefReflectionTypeLoadException, PELTANIX_MEF_ERROR_LOGGER, new System.Collections.Generic.Dictionary<string, object> { { "AssemblyFullName", GetType().Assembly.FullName }, { "AppInstanceKey", appInstanceKey }, { "ExternalAssemblyResolutionPath", strExternalAssemblyResolutionPath } });
			}
			catch (CompositionException mefCompositionException)
			{
				LogUtilityManager.Error(mefCompositionException, PELTANIX_MEF_ERROR_LOGGER, new System.Collections.Generic.Dictionary<string, object> { { "AssemblyFullName", GetType().Assembly.FullName }, { "AppInstanceKey", appInstanceKey }, { "ExternalAssemblyResolutionPath", strExternalAssemblyResolutionPath } });
			}
			catch (Exception ex)
			{
				LogUtilityManager.Error(ex, PELTANIX_MEF_ERROR_LOGGER, new System.Collections.Generic.Dictionary<string, object> { { "AssemblyFullName", GetType().Assembly.FullName }, { "AppInstanceKey", appInstanceKey }, { "ExternalAssemblyResolutionPath", strExternalAssemblyResolutionPath } });
			}
		}

		#endregion
	}
	#endregion
}
