// Stand-in for SQL Server (not the real server), for running and testing Alpha.ProcesoGO here.
// A TDS listener on 127.0.0.1:1433 whose databases are the files <name>.mdf in stubs/bases/. It answers:
// - a query on sys.databases: one column NAME, one row per database;
// - BACKUP DATABASE <name or @param> TO DISK = <'path' or @param>: copies that database's file to the path;
// - anything else, an unknown database or a path it can't write: an SQL error.
// Plain batches and commands with parameters (RPC sp_executesql) are both accepted.
'use strict';
const net = require('net'), fs = require('fs'), path = require('path');
const carpetaBases = path.join(__dirname, 'bases');
const collation = Buffer.from([0x09, 0x04, 0xD0, 0x00, 0x34]);

const u16 = n => { const b = Buffer.alloc(2); b.writeUInt16LE(n); return b; };
const bVarchar = s => Buffer.concat([Buffer.from([s.length]), Buffer.from(s, 'utf16le')]);
const token = (tipo, cuerpo) => Buffer.concat([Buffer.from([tipo]), u16(cuerpo.length), cuerpo]);
function done(estado, filas) {
  const b = Buffer.alloc(13);
  b[0] = 0xFD; b.writeUInt16LE(estado, 1); b.writeUInt32LE(filas, 5);
  return b;
}
function error(mensaje) {
  const cuerpo = Buffer.concat([Buffer.from([0x50, 0xC3, 0, 0, 1, 16]), u16(mensaje.length),
    Buffer.from(mensaje, 'utf16le'), bVarchar('stubs'), bVarchar(''), Buffer.alloc(4)]);
  return Buffer.concat([token(0xAA, cuerpo), done(0x02, 0)]);
}

// VERSION, ENCRYPTION (0x02: not supported), INSTOPT, THREADID (empty), MARS, then their data.
const prelogin = Buffer.from([0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF,
  15, 0, 7, 0xD0, 0, 0, 2, 0, 0]);
const login = Buffer.concat([
  token(0xE3, Buffer.concat([Buffer.from([1]), bVarchar('master'), bVarchar('master')])),
  token(0xE3, Buffer.concat([Buffer.from([7, 5]), collation, Buffer.from([0])])),
  token(0xAD, Buffer.concat([Buffer.from([1, 0x74, 0, 0, 4]), bVarchar('stubs'), Buffer.from([1, 0, 0, 0])])),
  done(0, 0)]);

const bases = () => fs.readdirSync(carpetaBases).filter(f => f.endsWith('.mdf')).map(f => f.slice(0, -4));

function filas(nombres) {
  const meta = Buffer.concat([Buffer.from([0x81, 1, 0, 0, 0, 0, 0, 1, 0, 0xE7]), u16(256), collation, bVarchar('NAME')]);
  const rows = nombres.map(n => Buffer.concat([Buffer.from([0xD1]), u16(n.length * 2), Buffer.from(n, 'utf16le')]));
  return Buffer.concat([meta, ...rows, done(0x10, nombres.length)]);
}

function ejecutar(texto, parametros) {
  if (/\bsys\.databases\b/i.test(texto)) return filas(bases());
  const m = /^\s*BACKUP\s+DATABASE\s+(\S+)\s+TO\s+DISK\s*=\s*('(?:[^']|'')*'|@\w+)/i.exec(texto);
  if (!m) return error('Sentencia no soportada por el stand-in: ' + texto);
  const base = m[1].startsWith('@') ? parametros[m[1]] : m[1].replace(/^\[(.*)\]$/, '$1');
  const destino = m[2].startsWith('@') ? parametros[m[2]] : m[2].slice(1, -1).replace(/''/g, "'");
  if (!bases().includes(base)) return error(`Database '${base}' does not exist.`);
  try {
    fs.copyFileSync(path.join(carpetaBases, base + '.mdf'), destino);
  } catch (e) {
    return error(`Cannot open backup device '${destino}': ${e.message}`);
  }
  return done(0, 0);
}

// sp_executesql: the statement, the declarations, then the named values (all NVARCHAR).
function rpc(b) {
  let i = b.readUInt32LE(0);
  if (b.readUInt16LE(i) !== 0xFFFF || b.readUInt16LE(i + 2) !== 10) return error('Solo se acepta sp_executesql');
  i += 6;
  let texto = null;
  const parametros = {};
  while (i < b.length) {
    const largoNombre = b[i];
    const nombre = b.toString('utf16le', i + 1, i + 1 + largoNombre * 2);
    i += 2 + largoNombre * 2;
    if (b[i] !== 0xE7) return error('Tipo de parametro no soportado por el stand-in');
    const largo = b.readUInt16LE(i + 8);
    const valor = b.toString('utf16le', i + 10, i + 10 + largo);
    i += 10 + largo;
    if (texto === null) texto = valor; else if (nombre) parametros[nombre] = valor;
  }
  return ejecutar(texto, parametros);
}

function responder(socket, tipo, mensaje) {
  let respuesta;
  try {
    if (tipo === 0x12) respuesta = prelogin;
    else if (tipo === 0x10) respuesta = login;
    else if (tipo === 0x01) respuesta = ejecutar(mensaje.toString('utf16le', mensaje.readUInt32LE(0)), {});
    else if (tipo === 0x03) respuesta = rpc(mensaje);
    else return;
  } catch (e) {
    respuesta = error(e.message);
  }
  const cabecera = Buffer.from([0x04, 0x01, 0, 0, 0, 0, 1, 0]);
  cabecera.writeUInt16BE(respuesta.length + 8, 2);
  socket.write(Buffer.concat([cabecera, respuesta]));
}

net.createServer(socket => {
  let entrada = Buffer.alloc(0), partes = [];
  socket.on('error', () => {});
  socket.on('data', datos => {
    entrada = Buffer.concat([entrada, datos]);
    while (entrada.length >= 8 && entrada.length >= entrada.readUInt16BE(2)) {
      const largo = entrada.readUInt16BE(2), tipo = entrada[0], ultimo = entrada[1] & 1;
      partes.push(entrada.subarray(8, largo));
      entrada = entrada.subarray(largo);
      if (ultimo) {
        responder(socket, tipo, Buffer.concat(partes));
        partes = [];
      }
    }
  });
}).listen(1433, '127.0.0.1');
