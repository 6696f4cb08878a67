-- Schema of a property database, schema version 39. Creating a database runs this file once
-- (SqlServerDatabase.CreateNew); the creator's password and the licence key are written
-- afterwards, as parameters.

-- The database's own properties: one row.
CREATE TABLE database_properties (
    schema_version       integer       NOT NULL,
    data_version         varchar(64)   NOT NULL DEFAULT '',
    description          varchar(1024) NOT NULL DEFAULT '',
    license_key          text          NOT NULL DEFAULT '',
    creator_password     varchar(128)  NOT NULL DEFAULT '',
    application_password varchar(128)  NULL
);
INSERT INTO database_properties (schema_version) VALUES (39);

-- Databanks: named sets of data within the database.
CREATE TABLE databanks (
    databank_id serial        PRIMARY KEY,
    name        varchar(128)  NOT NULL UNIQUE,
    description varchar(1024) NOT NULL DEFAULT ''
);

-- Compounds and the identifiers that name them.
CREATE TABLE identifiers (
    identifier_id integer     PRIMARY KEY,
    name          varchar(32) NOT NULL UNIQUE
);
INSERT INTO identifiers (identifier_id, name) VALUES (1, 'NAME'), (2, 'ALIAS'), (3, 'FORMULA'), (4, 'CASN');

CREATE TABLE compounds (
    compound_id   serial      PRIMARY KEY,
    compound_type varchar(32) NOT NULL DEFAULT ''
);

CREATE TABLE compound_identifiers (
    compound_id   integer      NOT NULL REFERENCES compounds ON DELETE CASCADE,
    identifier_id integer      NOT NULL REFERENCES identifiers,
    value         varchar(256) NOT NULL,
    PRIMARY KEY (compound_id, identifier_id)
);
CREATE UNIQUE INDEX compound_identifiers_value ON compound_identifiers (identifier_id, upper(value));

-- Units of measure.
CREATE TABLE units (
    unit_id  serial       PRIMARY KEY,
    name     varchar(64)  NOT NULL UNIQUE,
    quantity varchar(64)  NOT NULL DEFAULT '',
    factor   double precision NOT NULL DEFAULT 1,
    "offset" double precision NOT NULL DEFAULT 0
);

-- Properties and parameters. The kind says what their values belong to: GLOBAL (a compound,
-- databank-independent), PURE (a compound in a databank), BINARY, PAIR and TERNARY (two or three
-- compounds in a databank), REACTION (a reaction).
CREATE TABLE properties (
    property_id   serial        PRIMARY KEY,
    name          varchar(64)   NOT NULL UNIQUE,
    description   varchar(1024) NOT NULL DEFAULT '',
    kind          varchar(16)   NOT NULL CHECK (kind IN ('GLOBAL', 'PURE', 'BINARY', 'PAIR', 'TERNARY', 'REACTION')),
    unit_id       integer       NULL REFERENCES units,
    element_count integer       NOT NULL DEFAULT 1
);

-- Global property values of compounds.
CREATE TABLE global_property_values (
    compound_id   integer NOT NULL REFERENCES compounds ON DELETE CASCADE,
    property_id   integer NOT NULL REFERENCES properties ON DELETE CASCADE,
    element_index integer NOT NULL DEFAULT 1,
    value         double precision NULL,
    PRIMARY KEY (compound_id, property_id, element_index)
);

-- Values of pure, binary, pair and ternary properties and parameters, per compound (or compound
-- pair or triple) per databank. Pure values leave the second and third compound at 0.
CREATE TABLE property_values (
    databank_id   integer NOT NULL REFERENCES databanks ON DELETE CASCADE,
    property_id   integer NOT NULL REFERENCES properties ON DELETE CASCADE,
    compound1_id  integer NOT NULL REFERENCES compounds ON DELETE CASCADE,
    compound2_id  integer NOT NULL DEFAULT 0,
    compound3_id  integer NOT NULL DEFAULT 0,
    element_index integer NOT NULL DEFAULT 1,
    value         double precision NULL,
    PRIMARY KEY (databank_id, property_id, compound1_id, compound2_id, compound3_id, element_index)
);

-- Reactions, their compounds and their parameter values, per databank.
CREATE TABLE reactions (
    reaction_id serial        PRIMARY KEY,
    databank_id integer       NOT NULL REFERENCES databanks ON DELETE CASCADE,
    name        varchar(128)  NOT NULL,
    description varchar(1024) NOT NULL DEFAULT '',
    UNIQUE (databank_id, name)
);

CREATE TABLE reaction_compounds (
    reaction_id integer NOT NULL REFERENCES reactions ON DELETE CASCADE,
    compound_id integer NOT NULL REFERENCES compounds ON DELETE CASCADE,
    coefficient double precision NOT NULL,
    PRIMARY KEY (reaction_id, compound_id)
);

CREATE TABLE reaction_values (
    reaction_id   integer NOT NULL REFERENCES reactions ON DELETE CASCADE,
    property_id   integer NOT NULL REFERENCES properties ON DELETE CASCADE,
    element_index integer NOT NULL DEFAULT 1,
    value         double precision NULL,
    PRIMARY KEY (reaction_id, property_id, element_index)
);

-- Sundry data: named items describing the database and its databanks (e.g. which databanks
-- hold pure data or interaction parameters).
CREATE TABLE sundry_data (
    name      varchar(256) PRIMARY KEY,
    item_type varchar(64)  NOT NULL,
    value     text         NOT NULL DEFAULT ''
);

-- Pending changes: edits of values not yet submitted (View and Submit Pending Changes). A change
-- names the value as property_values, global_property_values or reaction_values do.
CREATE TABLE pending_changes (
    change_id     serial      PRIMARY KEY,
    kind          varchar(16) NOT NULL CHECK (kind IN ('GLOBAL', 'PURE', 'BINARY', 'PAIR', 'TERNARY', 'REACTION')),
    databank_id   integer     NULL REFERENCES databanks ON DELETE CASCADE,
    property_id   integer     NOT NULL REFERENCES properties ON DELETE CASCADE,
    compound1_id  integer     NOT NULL DEFAULT 0,
    compound2_id  integer     NOT NULL DEFAULT 0,
    compound3_id  integer     NOT NULL DEFAULT 0,
    reaction_id   integer     NOT NULL DEFAULT 0,
    element_index integer     NOT NULL DEFAULT 1,
    old_value     double precision NULL,
    new_value     double precision NULL,
    changed_by    varchar(128) NOT NULL DEFAULT current_user,
    changed_at    timestamp    NOT NULL DEFAULT now()
);
