-- Schema of the traffic database (traffic.sdf), an SQLite file here.
-- Lists in information, content_list and bus_list end with '|'; bus_list entries are id_label.
CREATE TABLE bus_info (id INTEGER PRIMARY KEY, no TEXT, mode INTEGER, start_station TEXT, finish_station TEXT,
    start_time TEXT, finish_time TEXT, operation_time TEXT, interval_time TEXT, station_count INTEGER);
CREATE TABLE station_list (bus_id INTEGER, bus_no TEXT, idx INTEGER, x INTEGER, y INTEGER, name TEXT);
CREATE TABLE bus_station_info (id INTEGER PRIMARY KEY, name TEXT, x INTEGER, y INTEGER);
CREATE TABLE subway_line (lid INTEGER PRIMARY KEY, name TEXT, station_count INTEGER);
CREATE TABLE subway_station (sid INTEGER PRIMARY KEY, cid INTEGER, lid INTEGER, name TEXT, x INTEGER, y INTEGER,
    gateway_info_count INTEGER, gateway_traffic_count INTEGER, time_info_count INTEGER, exchange_info_count INTEGER,
    info1 TEXT, info2 TEXT, info3 TEXT, info4 TEXT, info5 TEXT, info6 TEXT, info7 TEXT, info8 TEXT);
CREATE TABLE subway_exchange (sid INTEGER, direction TEXT, position TEXT);
CREATE TABLE gateway_info (sid INTEGER, gateway_no INTEGER, information TEXT);
CREATE TABLE subway_time (sid INTEGER, direction TEXT, start INTEGER, content_list TEXT);
CREATE TABLE gateway_traffic (sid INTEGER, gateway_no INTEGER, bus_station_name TEXT, bus_list TEXT);
