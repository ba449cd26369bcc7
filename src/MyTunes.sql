CREATE TABLE customer (
	id int IDENTITY(1,1) PRIMARY KEY,
	first_name varchar(50) NOT NULL,
	last_name varchar(50) NOT NULL,
	email varchar(100) NOT NULL,
	password varchar(100) NOT NULL,
	expires datetime NOT NULL,
	is_admin bit NOT NULL,
	secret varchar(100) NULL,
	secret_expires datetime NULL
);

CREATE TABLE artist (
	artist_id int IDENTITY(1,1) PRIMARY KEY,
	artist varchar(255) NOT NULL
);

CREATE TABLE album (
	album_id int IDENTITY(1,1) PRIMARY KEY,
	artist_id int NOT NULL,
	album varchar(255) NOT NULL
);

CREATE TABLE song (
	song_id int IDENTITY(1,1) PRIMARY KEY,
	artist_id int NOT NULL,
	album_id int NOT NULL,
	title varchar(255) NOT NULL,
	filename varchar(1024) NOT NULL,
	genre varchar(100) NULL,
	track varchar(20) NULL,
	song_len varchar(20) NULL,
	nplays int NOT NULL,
	date_added datetime NOT NULL,
	date_changed datetime NOT NULL,
	date_filemod datetime NOT NULL
);

CREATE TABLE playlist (
	id int IDENTITY(1,1) PRIMARY KEY,
	cust_id int NOT NULL,
	title varchar(100) NOT NULL
);

CREATE TABLE playlist_item (
	id int IDENTITY(1,1) PRIMARY KEY,
	playlist_id int NOT NULL,
	song_id int NOT NULL
);
