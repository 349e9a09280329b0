/*
 * Builds an INCIDENT table holding one nested COST row, turns it into entity XML with
 * BusinessHelper.CreateEntityData and prints the custom rules that XML breaks. It then reads the
 * user fields of incident 7, fills and saves a service tracking record, and prints the component's
 * log level. When the BLL layer's switch is on, it also logs a performance metric. Every call goes
 * through one CommonBLL built from the first argument.
 */
using System;
using System.Data;
using System.Threading;
using System.Xml.Linq;

using PELTANIX.VUE.Common.Business;
using PELTANIX.VUE.Common.Entities;

namespace Example
{
	#region Incident CLASS
	/// <summary>
	/// An entity of the calling service.
	/// </summary>
	public class Incident : BaseEntity
	{
		public int INCIDENTID { get; set; }
		public string NAME { get; set; }
	}
	#endregion

	#region Program CLASS
	/// <summary>
	/// Plays a service of the application that calls the business layer. Its first argument is the app
	/// instance key.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			// The key is the first argument, or empty when there is none; per BaseBusinessTests, a
			// key such as Routed_Workflow uses the connection in VUE_CONNECTION_Routed.
			CommonBLL bll = new CommonBLL(args.Length > 0 ? args[0] : string.Empty);

			DataSet dstIncident = new DataSet();
			DataTable dtIncident = dstIncident.Tables.Add("INCIDENT");
			dtIncident.Columns.Add("INCIDENTID", typeof(int));
			dtIncident.Columns.Add("NAME");
			dtIncident.Columns.Add("STATUS");
			DataTable dtCost = dstIncident.Tables.Add("COST");
			dtCost.Columns.Add("INCIDENTID", typeof(int));
			dtCost.Columns.Add("AMOUNT");
			// Nested makes COST rows appear inside their INCIDENT, and naming COST at the call
			// below wraps them in a COSTLIST element.
			dstIncident.Relations.Add(dtIncident.Columns["INCIDENTID"], dtCost.Columns["INCIDENTID"]).Nested = true;
			// The null STATUS still appears in the XML as an empty element, so rules can test it
			// against ''.
			dtIncident.Rows.Add(7, "Leak in hall B", null);
			dtCost.Rows.Add(7, "120.50");

			XElement xeIncident = BusinessHelper.CreateEntityData(dstIncident, "INCIDENT", new[] { "COST" });
			Console.WriteLine(xeIncident);
			foreach (BrokenRule brokenRule in bll.ValidateCustomDBRules(xeIncident.ToString()))
				Console.WriteLine("Broken rule " + brokenRule.RuleName + ": " + brokenRule.Description);

			// Application PS, category Entity, sub-category INCIDENT, entity 7; a user field named
			// NAME would take the entity's own "Leak in hall B" over any stored value.
			UDFieldDefinition udFields = bll.GetUDFieldInfo<UDFieldDefinition, Incident>(new Incident { INCIDENTID = 7, NAME = "Leak in hall B" }, "Entity", "INCIDENT", "admin", "PS", 7, 1);
			foreach (AdditionalData data in udFields.AdditionalDataList)
				Console.WriteLine("User field " + data.Key + " = " + data.Value);

			XElement xeTracking = bll.GetServiceTrackingSource();
			// The tracking source carries a namespace, so each element must be looked up with it
			// or Element returns null.
			XNamespace ns = xeTracking.Name.Namespace;
			xeTracking.Element(ns + "SERVICENAME").Value = "IncidentService";
			xeTracking.Element(ns + "SERVICEMETHODNAME").Value = "SaveIncident";
			xeTracking.Element(ns + "STATE").Value = "Completed";
			// The "o" format writes a round-trip ISO 8601 timestamp.
			xeTracking.Element(ns + "STARTTIME").Value = DateTime.UtcNow.ToString("o");
			bll.SaveServiceTrackingInfo(xeTracking);
			Console.WriteLine("Service tracking saved");

			Console.WriteLine("Log level of IncidentService: " + bll.GetNLogConfigurationLevel("IncidentService"));
			// A layer with no stored setting reads as false.
			if (bll.IsPerformanceLoggingEnabled("BLL"))
			{
				bll.LogPerformanceMetrics("SaveIncident took 12 ms", "BLL");
				Console.WriteLine("Performance metrics logged for BLL");
				// The metrics are written on a background task: give it time before the program ends.
				Thread.Sleep(1000);
			}
		}
	}
	#endregion
}
