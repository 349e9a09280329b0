-- Example rows for example/Program.cs, loaded by the example's run (see README), not by the tests.
INSERT INTO custom_db_rule VALUES ('STATUS_REQUIRED', '/ROOT/NewDataSet/INCIDENT[STATUS='''']', 'An incident needs a status');
INSERT INTO udf_field (application_name, category_name, sub_category_name, field_name, default_value)
	VALUES ('PS', 'Entity', 'INCIDENT', 'SEVERITY', 'Low'), ('PS', 'Entity', 'INCIDENT', 'BUILDING', 'Unknown');
INSERT INTO udf_value SELECT udf_field_id, 7, 'Hall B' FROM udf_field WHERE field_name = 'BUILDING';
INSERT INTO nlog_configuration VALUES ('IncidentService', 'Info');
INSERT INTO performance_setting VALUES ('BLL', true);
