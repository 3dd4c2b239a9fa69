-- The tables that the procedures read and write, for SQLite. Dates are stored as the text
-- 'yyyy-MM-dd HH:mm:ss' (a date alone with 00:00:00), so that they compare in order.
CREATE TABLE [FEFactura] (
  [EmpresaId] DECIMAL(18) NOT NULL,
  [FEFechaAlta] DATETIME NOT NULL,
  [FECabId] DECIMAL(18) NOT NULL,
  [FECabEstadoFactura] CHAR(2),
  [FEFacturaIdUnico] VARCHAR(200),
  [FEIDDocFchEmis] DATETIME,
  [FERECRznSocRecep] VARCHAR(150),
  [FERECDirRecep] VARCHAR(70),
  [FERECCiudadRecep] VARCHAR(30),
  [FERECDeptoRecep] VARCHAR(30),
  [FERECPaisRecep] VARCHAR(30),
  [FETOTTpoMoneda] CHAR(3),
  [FEIDDocTipoCFE] SMALLINT,
  [FEIDDocSerie] CHAR(2),
  [FEIDDocNro] INT,
  [FECabFirma] TEXT,
  PRIMARY KEY ([EmpresaId], [FEFechaAlta], [FECabId]));
CREATE INDEX [IFEFACTURA1] ON [FEFactura] ([EmpresaId], [FECabEstadoFactura]);

CREATE TABLE [FEFacturaDetalle] (
  [EmpresaId] DECIMAL(18) NOT NULL,
  [FEFechaAlta] DATETIME NOT NULL,
  [FECabId] DECIMAL(18) NOT NULL,
  [DETNroLinDet] SMALLINT NOT NULL,
  [DETCod] VARCHAR(35),
  [DETNomItem] VARCHAR(80),
  [DETCantidad] DECIMAL(17,3),
  [DETUniMed] VARCHAR(3),
  [DETPrecioUnitario] DECIMAL(17,6),
  PRIMARY KEY ([EmpresaId], [FEFechaAlta], [FECabId], [DETNroLinDet]));

CREATE TABLE [ArchivoExcel] (
  [EmpresaId] DECIMAL(18) NOT NULL,
  [ArchivoExcelId] INT NOT NULL,
  [ArchivoExcelClave] VARCHAR(20),
  [ArchivoExcelNombre] VARCHAR(100),
  [ArchivoExcelExtension] VARCHAR(10),
  [ArchivoExcelOk] SMALLINT,
  [ArchivoExcelError] VARCHAR(8000),
  [ArchivoExcelArchivo] BLOB,
  PRIMARY KEY ([EmpresaId], [ArchivoExcelId]));

CREATE TABLE [CAES] (
  [EmpresaId] DECIMAL(18) NOT NULL,
  [CAETCFE] SMALLINT NOT NULL,
  [CAESerie] CHAR(2) NOT NULL,
  [CAEDNro] INT NOT NULL,
  [CAEHNro] INT NOT NULL,
  [CAEUAS] INT NOT NULL DEFAULT 0,
  [CAEFA] DATETIME,
  [CAEFVD] DATETIME,
  [CAERucE] DECIMAL(12),
  PRIMARY KEY ([EmpresaId], [CAETCFE], [CAESerie], [CAEDNro]));
CREATE INDEX [ICAES1] ON [CAES] ([EmpresaId], [CAETCFE], [CAEFVD]);

CREATE TABLE [CertificadosElectronicos] (
  [EmpresaId] DECIMAL(18) NOT NULL,
  [CertificadoThumbPrint] VARCHAR(40) NOT NULL,
  [CertificadoFechaInicio] DATETIME,
  [CertificadoFechaFin] DATETIME,
  [CertificadoActivo] SMALLINT,
  [CertificadoEmpresa] SMALLINT,
  PRIMARY KEY ([EmpresaId], [CertificadoThumbPrint]));
CREATE INDEX [ICERTIFICADOS1] ON [CertificadosElectronicos] ([EmpresaId], [CertificadoFechaInicio]);

CREATE TABLE [Cotizacion] (
  [CotizacionMoneda] CHAR(3) NOT NULL,
  [CotizacionFecha] DATETIME NOT NULL,
  [CotizacionFechaReal] DATETIME,
  [CotizacionTipoCambio] DECIMAL(18,5),
  PRIMARY KEY ([CotizacionMoneda], [CotizacionFecha]));

CREATE TABLE [EmpresaParametros] (
  [EmpresaId] DECIMAL(18) NOT NULL,
  [EmpresaParametroCode] VARCHAR(40) NOT NULL,
  [EmpresaParametroValor] VARCHAR(2048),
  PRIMARY KEY ([EmpresaId], [EmpresaParametroCode]));

CREATE TABLE [Parametros] (
  [ParametroCode] VARCHAR(40) NOT NULL,
  [ParametroValor] VARCHAR(2048),
  PRIMARY KEY ([ParametroCode]));
