-- Schema of one municipality's database (each alcaldía has its own, named as in the login page).

CREATE TABLE tipos_ident (id integer PRIMARY KEY, nombre varchar(40));
CREATE TABLE infracciones (codigo varchar(10) PRIMARY KEY, nombre varchar(300));
CREATE TABLE agentes (placa varchar(20) PRIMARY KEY, nombre varchar(60));

CREATE TABLE infractores (
    id serial PRIMARY KEY, tipo_ident integer, cedula varchar(20), nombre varchar(60), apellidos varchar(60),
    direccion varchar(80), tel varchar(20), correo varchar(60), ciudad varchar(40),
    UNIQUE (tipo_ident, cedula));

-- estado: 1 pendiente pago, 2 pagado, 3 anulado; entidad: 2 Polca, 1 agentes.
CREATE TABLE comparendos (
    comparendo varchar(20) PRIMARY KEY, fecha date, hora varchar(10), lugar varchar(150), cedula varchar(20),
    tipo_id integer, placa varchar(10), infraccion varchar(10), valor double precision, estado integer,
    agente varchar(20), entidad integer, resol varchar(30), fecha_notif date, fotomulta boolean DEFAULT false);

CREATE TABLE documentos (id serial PRIMARY KEY, comparendo varchar(20), nombre varchar(100), fecha date, archivo varchar(200));

CREATE TABLE estados_proc (id integer PRIMARY KEY, nombre varchar(20) NOT NULL, porc real NOT NULL DEFAULT 0);

CREATE TABLE procesos (
    id serial PRIMARY KEY, comparendo varchar(20), fecha_mdto date, estado integer, resolucion varchar(30),
    expediente varchar(30), fecha_proc date);

CREATE TABLE persuasivos (id serial PRIMARY KEY, comparendo varchar(20), fecha date, fecven date, transaccion integer);

CREATE TABLE parametros (
    id integer PRIMARY KEY, nombre varchar(80), ciudad varchar(40), dir varchar(80), nit varchar(20), correo varchar(60),
    tel varchar(20), divipo varchar(10), vlr_recibo double precision DEFAULT 0, fin_nueva_ley date, fec_ini_interes date,
    fecha_nueva_ley date, cobra_adicional boolean DEFAULT false, dias_persuasivo integer DEFAULT 0,
    dias_coactivo integer DEFAULT 0, dias_mdto integer DEFAULT 0, coactivo_man boolean DEFAULT false);

-- nivel 2 is Administrador; clave is a BCrypt hash.
CREATE TABLE usuarios (
    id serial PRIMARY KEY, login varchar(10) UNIQUE, nombre varchar(40), dir varchar(40), tel varchar(15), correo varchar(40),
    nivel integer, municipio integer, mun varchar(40), habilitado boolean DEFAULT true, clave varchar(100), usuario_creo varchar(40));

-- Staging of the imported fines and payments, one column per model property.
CREATE TABLE importados (
    id serial PRIMARY KEY, comparendo varchar(20), cedula varchar(20), fecha date, hora varchar(10), lugar varchar(150),
    estado integer, placa varchar(10), tipo_veh integer, tipo_id integer, nombres varchar(60), apellidos varchar(60),
    edad integer, dir varchar(80), email varchar(60), tel varchar(20), ciudad varchar(40), valor real, valor_adic real,
    divipo_lug varchar(10), divipo_placa varchar(10), tipo_ser integer, licencia varchar(20), categoria_lic integer,
    ciudad_expide varchar(40), tipo_infractor integer, lic_transito varchar(20), divipo_lic varchar(10), localidad real,
    nombre_emp varchar(60), placa_agente varchar(20), polca boolean, infraccion varchar(10), fotomulta boolean,
    fecha_not date, vlr_infra real);

CREATE TABLE recaudo_externo (
    id serial PRIMARY KEY, comparendo varchar(30), infractor varchar(30), fecha date, fecha_real varchar(20), hora varchar(10),
    efectivo double precision, cheque double precision, vlr_adicional double precision, tipo_rec integer, otro varchar(30),
    cod_canal varchar(20), divipo varchar(10), recaudo double precision, descrip varchar(100), num_con varchar(30));

-- null -> ''
CREATE FUNCTION s_nulo(text) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, '') $$;

-- The documents of a fine, numbered.
CREATE FUNCTION muestra_pdfs(pcomp text)
RETURNS TABLE (id integer, comparendo varchar, nombre varchar, fecha date, archivo varchar, num bigint)
LANGUAGE sql STABLE AS $$
    SELECT d.id, d.comparendo, d.nombre, d.fecha, d.archivo, row_number() OVER (ORDER BY d.id)
    FROM documentos d WHERE d.comparendo = pcomp
$$;

-- Pending fines with no proceso, with the date the sanction runs from.
CREATE FUNCTION num_sin_sancion() RETURNS TABLE (comparendo varchar, pfecha_san date)
LANGUAGE sql STABLE AS $$
    SELECT c.comparendo, c.fecha FROM comparendos c
    WHERE c.estado = 1 AND NOT EXISTS (SELECT 1 FROM procesos p WHERE p.comparendo = c.comparendo)
$$;

-- Procesos counted per state.
CREATE FUNCTION coactivos_estad() RETURNS TABLE (nombre varchar, valor bigint)
LANGUAGE sql STABLE AS $$
    SELECT e.nombre, count(p.id) FROM estados_proc e LEFT JOIN procesos p ON p.estado = e.id
    GROUP BY e.id, e.nombre ORDER BY e.id
$$;

INSERT INTO tipos_ident VALUES (1, 'Cedula Ciudadania'), (2, 'Tarjeta Identidad'), (3, 'Cedula Extranjeria'), (4, 'Nit'),
    (6, 'Pasaporte'), (7, 'Carnet Diplomatico'), (9, 'Cedula Venezolana');

INSERT INTO estados_proc VALUES (1, 'Mandamiento de Pago', 0), (2, 'Notificado', 0), (3, 'Embargo', 0),
    (4, 'Acuerdo de Pago', 0), (5, 'Terminado', 0);

INSERT INTO parametros (id, nombre, ciudad, fin_nueva_ley, fec_ini_interes, fecha_nueva_ley, dias_persuasivo, dias_coactivo, dias_mdto)
    VALUES (1, 'Secretaria de Transito', '', '2000-01-01', '2000-01-01', '2000-01-01', 30, 30, 30);

-- The Administrador, password "123".
INSERT INTO usuarios (login, nombre, nivel, municipio, mun, habilitado, clave, usuario_creo)
    VALUES ('admin', 'Administrador', 2, 1, current_database(), true, '$2a$11$ybeM2EOwCVqOe.D4/gMOHuNklgLeZ4Gau78hU7YtR0OaWNx4Ikmvi', 'admin');
