// Stand-in for the SMTP server (GMail in real use), for running and testing Alpha.ProcesoGO here.
// Listens on 127.0.0.1:587 with STARTTLS (certificate in stubs/cert/, made by run.sh) and writes every
// message it receives, as it arrived, to a file in stubs/correo/.
'use strict';
const { SMTPServer } = require('smtp-server');
const fs = require('fs'), path = require('path');
const carpetaCorreo = path.join(__dirname, 'correo');
fs.mkdirSync(carpetaCorreo, { recursive: true });

new SMTPServer({
  key: fs.readFileSync(path.join(__dirname, 'cert', 'key.pem')),
  cert: fs.readFileSync(path.join(__dirname, 'cert', 'cert.pem')),
  ciphers: 'DEFAULT@SECLEVEL=0',
  disabledCommands: ['AUTH'],
  onData(stream, session, callback) {
    const archivo = fs.createWriteStream(path.join(carpetaCorreo, `${Date.now()}-${session.id}.eml`));
    stream.pipe(archivo);
    archivo.on('finish', () => callback());
  },
}).listen(587, '127.0.0.1');
