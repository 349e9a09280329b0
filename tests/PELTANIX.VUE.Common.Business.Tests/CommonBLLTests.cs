/*
 * Runs CommonBLL for key Sales against the test database and checks five things. Custom rules are
 * validated by XPath, and user fields are resolved in order of precedence. A tracking record is
 * stored, a log level is read or null, and performance metrics follow the layer's switch through a
 * delayed background write. Tests either clear their tables first or use GUID-unique values, so
 * rows left by earlier runs do not match.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

using PELTANIX.VUE.Common.Entities;
using Xunit;

namespace PELTANIX.VUE.Common.Business.Tests
{
	public class CommonBLLTests
	{
		/// <summary>An entity of the caller's.</summary>
		public class Incident : BaseEntity
		{
			/// <summary>
			/// PRIORITY matches a user field's name, so the entity's own value takes precedence
			/// over the stored one.
			/// </summary>
			public int INCIDENTID { get; set; }
			public string PRIORITY { get; set; }
		}

		/// <summary>A caller's own subclass of the user field definition.</summary>
		public class IncidentFields : UDFieldDefinition
		{
		}

		private readonly CommonBLL bll = new CommonBLL("Sales");

		[Fact]
		public void ValidateCustomDBRulesReturnsOnlyBrokenRules()
		{
			// Only NAME_REQUIRED matches: the null NAME becomes an empty element equal to '', and
			// STATUS is Open. The XPaths carry no namespace because the data layer strips
			// namespace declarations before matching.
			TestDatabase.Scalar("DELETE FROM custom_db_rule; INSERT INTO custom_db_rule VALUES (@name1, @xpath1, @description1), (@name2, @xpath2, @description2)",
				("name1", "NAME_REQUIRED"), ("xpath1", "/ROOT/NewDataSet/INCIDENT[NAME='']"), ("description1", "Name is required"),
				("name2", "STATUS_CLOSED"), ("xpath2", "/ROOT/NewDataSet/INCIDENT[STATUS='Closed']"), ("description2", "Closed incidents cannot change"));
			DataSet dstIncident = new DataSet();
			DataTable dtIncident = dstIncident.Tables.Add("INCIDENT");
			dtIncident.Columns.Add("NAME");
			dtIncident.Columns.Add("STATUS");
			dtIncident.Rows.Add(null, "Open");

			BrokenRule brokenRule = Assert.Single(bll.ValidateCustomDBRules(BusinessHelper.CreateEntityData(dstIncident, "INCIDENT").ToString()));

			Assert.Equal("NAME_REQUIRED", brokenRule.RuleName);
			Assert.Equal("Name is required", brokenRule.Description);
		}

		[Fact]
		public void GetUDFieldInfoGivesEachFieldWithItsValue()
		{
			TestDatabase.Scalar("DELETE FROM udf_value; DELETE FROM udf_field");
			// PRIORITY has a stored Medium, but the entity's High takes precedence. COLOR takes
			// its stored Blue, and SIZE has no stored value so it falls back to M. The TASK field
			// is left out by sub-category, and fields come back in insertion order by
			// udf_field_id.
			AddUserField("INCIDENT", "PRIORITY", "Low", "Medium");
			AddUserField("INCIDENT", "COLOR", "Red", "Blue");
			AddUserField("INCIDENT", "SIZE", "M", null);
			AddUserField("TASK", "OWNER", "Nobody", null);

			// The arguments are category Entity, sub-category INCIDENT, user admin, application PS
			// and entity 7, matching what AddUserField stores.
			UDFieldDefinition udFields = bll.GetUDFieldInfo<UDFieldDefinition, Incident>(new Incident { INCIDENTID = 7, PRIORITY = "High" }, "Entity", "INCIDENT", "admin", "PS", 7, 1);

			// The entity's own value first, then the one stored for entity 7, then the default.
			Assert.Equal(new[] { "PRIORITY=High", "COLOR=Blue", "SIZE=M" }, udFields.AdditionalDataList.Select(data => data.Key + "=" + data.Value));
			// A result type that derives from BaseEntity through another class gets the same fields.
			Assert.Equal(3, bll.GetUDFieldInfo<IncidentFields, Incident>(new Incident { INCIDENTID = 7 }, "Entity", "INCIDENT", "admin", "PS", 7, 1).AdditionalDataList.Count);
		}

		/// <summary>Adds a field of application PS, category Entity, with its value for entity 7 when one is given.</summary>
		private static void AddUserField(string strSubCategory, string strField, string strDefault, string strValue)
		{
			// The CTE returns the new udf_field_id, and a value row is added only when one is
			// given. The ::text cast gives a null parameter a type PostgreSQL can compare.
			TestDatabase.Scalar("WITH f AS (INSERT INTO udf_field (application_name, category_name, sub_category_name, field_name, default_value)"
				+ " VALUES (@application, @category, @subcategory, @field, @default) RETURNING udf_field_id)"
				+ " INSERT INTO udf_value SELECT udf_field_id, @entity, @value::text FROM f WHERE @value::text IS NOT NULL",
				("application", "PS"), ("category", "Entity"), ("subcategory", strSubCategory), ("field", strField), ("default", strDefault), ("entity", 7), ("value", (object)strValue ?? DBNull.Value));
		}

		[Fact]
		public void SaveServiceTrackingInfoStoresOneRecord()
		{
			XElement xeTracking = bll.GetServiceTrackingSource();
			XNamespace ns = xeTracking.Name.Namespace;
			// A GUID makes the service name unique, so string_agg sees only this record; a comma
			// in the result would mean more than one row was stored.
			string strService = "OrderService" + Guid.NewGuid();
			xeTracking.Element(ns + "SERVICENAME").Value = strService;
			xeTracking.Element(ns + "STATE").Value = "Completed";
			// Fields left unset in the source are read back from their elements as given; only
			// STATE and ENDTIME are checked.
			xeTracking.Element(ns + "ENDTIME").Value = "2026-12-13T10:00:01";

			bll.SaveServiceTrackingInfo(xeTracking);

			Assert.Equal("Completed 2026-12-13T10:00:01", TestDatabase.Scalar("SELECT string_agg(state || ' ' || end_time, ',') FROM service_tracking WHERE service_name = @service", ("service", strService)));
		}

		[Fact]
		public void GetNLogConfigurationLevelReturnsStoredLevelOrNull()
		{
			TestDatabase.Scalar("INSERT INTO nlog_configuration VALUES (@component, @level)", ("component", "OrderService"), ("level", "Warn"));

			Assert.Equal("Warn", bll.GetNLogConfigurationLevel("OrderService"));
			// A component with no row gives null, not an empty string.
			Assert.Null(bll.GetNLogConfigurationLevel("InvoiceService"));
		}

		[Fact]
		public void PerformanceLoggingFollowsTheLayersSettingAndStoresMetrics()
		{
			TestDatabase.Scalar("INSERT INTO performance_setting VALUES (@layer, true)", ("layer", "BLL"));
			Assert.True(bll.IsPerformanceLoggingEnabled("BLL"));
			// DAL has no setting, so it reads as false.
			Assert.False(bll.IsPerformanceLoggingEnabled("DAL"));

			string strData = "GetOrders " + Guid.NewGuid();
			bll.LogPerformanceMetrics(strData, "BLL");

			// The write runs on a background task.
			object layer = null;
			// Polls up to 50 times at 100 ms, about five seconds, for the row, and the one-minute
			// logged_at window ignores rows from older runs.
			for (int attempt = 0; attempt < 50 && layer == null; attempt++, Thread.Sleep(100))
				layer = TestDatabase.Scalar("SELECT layer_name FROM performance_metric WHERE performance_data = @data AND logged_at > now() - interval '1 minute'", ("data", strData));
			Assert.Equal("BLL", layer);
		}
	}
}
