-- Payments and gateway exchanges of the gateway library (SM.AdminPasarelas) on MariaDB.
CREATE TABLE IF NOT EXISTS Pagos (
  IdRecaudo VARCHAR(40) PRIMARY KEY,
  Pasarela VARCHAR(10) NOT NULL,
  TipoMedio VARCHAR(20) NOT NULL,
  Datos TEXT NOT NULL,
  Estado INT NOT NULL,
  Mensaje VARCHAR(200),
  FechaTransaccion DATETIME NULL,
  Franquicia VARCHAR(50),
  Banco VARCHAR(100),
  CodBanco VARCHAR(20),
  CodAut VARCHAR(50),
  CodRespuesta VARCHAR(50)
);
CREATE TABLE IF NOT EXISTS KushkiDataRequest (
  token VARCHAR(100) PRIMARY KEY,
  idRecaudo VARCHAR(40),
  urlConfirm VARCHAR(500),
  urlResponse VARCHAR(500),
  totalAmmount DECIMAL(18,2) NOT NULL,
  iva DECIMAL(18,2) NOT NULL
);
CREATE TABLE IF NOT EXISTS KushkiDataResponse (
  token VARCHAR(100) PRIMARY KEY,
  idRecaudo VARCHAR(40),
  urlRedirect VARCHAR(500),
  trazabilityCode VARCHAR(100),
  code VARCHAR(50),
  message VARCHAR(200),
  fec_proc DATETIME NOT NULL,
  codTransaction VARCHAR(100),
  status VARCHAR(50),
  transactionCycle INT NOT NULL DEFAULT 0,
  transactionDate DATETIME NULL,
  bankId VARCHAR(20),
  codAuth VARCHAR(50)
);
