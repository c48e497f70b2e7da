-- Stand-in for the host ERP's company database (part of the host, which can't be had here): the few
-- tables and rows that the shipped data-set templates query. Amounts are double precision: Mono's ODBC
-- reads numeric columns by parsing their text in the current (comma-decimal) culture.
CREATE TABLE clientes (codigo varchar(10) PRIMARY KEY, nome varchar(60) NOT NULL, saldo double precision NOT NULL);
INSERT INTO clientes VALUES
  ('C001', 'Alfa Distribuição, Lda.', 1250.50),
  ('C002', 'Beta Comércio, S.A.', 830.00),
  ('C003', 'Gama Serviços, Lda.', 4120.75),
  ('C004', 'Delta Indústria, S.A.', 0.00);

CREATE TABLE vendas_mensais (mes integer PRIMARY KEY, nome varchar(20) NOT NULL, total double precision NOT NULL);
INSERT INTO vendas_mensais VALUES
  (1, 'Janeiro', 15200.00), (2, 'Fevereiro', 13150.50), (3, 'Março', 17800.25),
  (4, 'Abril', 16020.00), (5, 'Maio', 18240.80), (6, 'Junho', 19510.00);

CREATE TABLE objectivos (nome varchar(40) NOT NULL, realizado double precision NOT NULL, minimo double precision NOT NULL, maximo double precision NOT NULL);
INSERT INTO objectivos VALUES ('Vendas do semestre', 99921.55, 0, 150000);
