#!/usr/bin/env bash
# ./run.sh: compila, arranca los stand-ins de stubs/ y el programa.
# ./run.sh test: compila y corre las pruebas contra los stand-ins.
set -euo pipefail
cd "$(dirname "$0")"

proyecto=src/Alpha.ProcesoGO.csproj
[ "${1:-}" = test ] && proyecto=tests/Tests.csproj
dotnet build "$proyecto" -nologo -v q

# Certificado del stand-in de SMTP, de confianza para Mono. Mono guarda un certificado por sujeto:
# cada certificado nuevo lleva un sujeto propio para no chocar con el de otra copia del proyecto.
if [ ! -f stubs/cert/cert.pem ]; then
  mkdir -p stubs/cert
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost/O=stubs $(date +%s%N)" \
    -addext 'subjectAltName=DNS:localhost,IP:127.0.0.1' -keyout stubs/cert/key.pem -out stubs/cert/cert.pem 2>/dev/null
fi
cert-sync --quiet --user stubs/cert/cert.pem

node stubs/sqlserver.js & node stubs/smtp.js &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
for puerto in 1433 587; do
  for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$puerto) 2>/dev/null && break; sleep 0.2; done
done

pantalla=(); [ -n "${DISPLAY:-}" ] || pantalla=(xvfb-run -a)
if [ "${1:-}" = test ]; then
  "${pantalla[@]}" mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Debug/net48/Tests.dll
else
  "${pantalla[@]}" mono src/bin/Debug/net48/Alpha.ProcesoGO.exe
fi
