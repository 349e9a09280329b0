-- Tables of the data layer (PELTANIX.VUE.Common.Data.CommonData), one database per app instance.

-- A custom rule is broken when its XPath finds a node in the entity XML (namespaces cleared).
CREATE TABLE custom_db_rule (
	rule_name text PRIMARY KEY,
	rule_xpath text NOT NULL,
	description text NOT NULL
);

-- User-defined fields per application, category and sub-category, and their values per entity.
CREATE TABLE udf_field (
	udf_field_id serial PRIMARY KEY,
	application_name text NOT NULL,
	category_name text NOT NULL,
	sub_category_name text NOT NULL,
	field_name text NOT NULL,
	default_value text,
	UNIQUE (application_name, category_name, sub_category_name, field_name)
);

CREATE TABLE udf_value (
	udf_field_id integer NOT NULL REFERENCES udf_field,
	entity_id integer NOT NULL,
	field_value text,
	PRIMARY KEY (udf_field_id, entity_id)
);

CREATE TABLE service_tracking (
	service_tracking_id serial PRIMARY KEY,
	tenant_code text,
	service_name text,
	service_contract_name text,
	service_method_name text,
	endpoint_client_ip_address text,
	state text,
	request text,
	response text,
	start_time text,
	end_time text
);

CREATE TABLE nlog_configuration (
	component_name text PRIMARY KEY,
	log_level text NOT NULL
);

CREATE TABLE performance_setting (
	layer_name text PRIMARY KEY,
	is_enabled boolean NOT NULL
);

CREATE TABLE performance_metric (
	performance_metric_id serial PRIMARY KEY,
	layer_name text NOT NULL,
	performance_data text,
	logged_at timestamptz NOT NULL DEFAULT now()
);
