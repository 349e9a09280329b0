/*
 * Checks the XML that BusinessHelper.CreateEntityData builds from a DataSet with a nested
 * INCIDENT–COST relation: a namespaced ROOT over NewDataSet, null columns written as empty
 * elements, and COST rows wrapped in a COSTLIST when "COST" is named. With "INCIDENT/COST" they
 * stay unwrapped.
 */
using System.Data;
using System.Linq;
using System.Xml.Linq;

using Xunit;

namespace PELTANIX.VUE.Common.Business.Tests
{
	public class BusinessHelperTests
	{
		private static readonly XNamespace ns = "http://www.vendor.example";

		/// <summary>An INCIDENT without STATUS holding two COST rows, one without AMOUNT, and an empty INCIDENT.</summary>
		private static DataSet CreateIncidents()
		{
			DataSet dstIncident = new DataSet();
			DataTable dtIncident = dstIncident.Tables.Add("INCIDENT");
			dtIncident.Columns.Add("INCIDENTID", typeof(int));
			dtIncident.Columns.Add("NAME");
			dtIncident.Columns.Add("STATUS");
			DataTable dtCost = dstIncident.Tables.Add("COST");
			dtCost.Columns.Add("INCIDENTID", typeof(int));
			dtCost.Columns.Add("AMOUNT");
			dstIncident.Relations.Add(dtIncident.Columns["INCIDENTID"], dtCost.Columns["INCIDENTID"]).Nested = true;
			dtIncident.Rows.Add(1, "Leak", null);
			// The all-null row, which has no COST rows, gives the second INCIDENT that must come
			// out with no content.
			dtIncident.Rows.Add(null, null, null);
			dtCost.Rows.Add(1, "10");
			// The null AMOUNT must come out as an empty AMOUNT element in the second COST.
			dtCost.Rows.Add(1, null);
			return dstIncident;
		}

		[Fact]
		public void CreateEntityDataFillsMissingColumnsAndWrapsSubEntities()
		{
			XElement xeRoot = BusinessHelper.CreateEntityData(CreateIncidents(), "INCIDENT", new[] { "COST" });

			Assert.Equal(ns + "ROOT", xeRoot.Name);
			XElement xeIncident = xeRoot.Element(ns + "NewDataSet").Element(ns + "INCIDENT");
			Assert.Equal(string.Empty, xeIncident.Element(ns + "STATUS").Value);
			Assert.Empty(xeIncident.Elements(ns + "COST"));
			XElement[] xeCosts = xeIncident.Element(ns + "COSTLIST").Elements(ns + "COST").ToArray();
			Assert.Equal(2, xeCosts.Length);
			Assert.Equal(string.Empty, xeCosts[1].Element(ns + "AMOUNT").Value);
		}

		[Fact]
		public void RowWithoutChildrenStaysEmptyAndNamesWithSlashAreNotWrapped()
		{
			// A name containing a slash is not wrapped, so both COST rows stay direct children of
			// the first INCIDENT.
			XElement xeRoot = BusinessHelper.CreateEntityData(CreateIncidents(), "INCIDENT", new[] { "INCIDENT/COST" });

			XElement[] xeIncidents = xeRoot.Element(ns + "NewDataSet").Elements(ns + "INCIDENT").ToArray();
			Assert.Equal(2, xeIncidents[0].Elements(ns + "COST").Count());
			Assert.Null(xeIncidents[0].Element(ns + "COSTLIST"));
			Assert.True(xeIncidents[1].IsEmpty);
		}
	}
}
