# Stand-in for the Windows host (see README): sourced with the program's output folder as $1.
# Builds libkernel32.so, copies the registry stand-in to $REGISTRY (once), links Tools and
# C:\Windows\System32\mstscax.dll where the program looks for them, sets the environment, and
# starts CUPS with VAPrinter, VaSvr.exe, the SMTP (STARTTLS) and FTP servers and the update site.
root=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
run=$root/run
mkdir -p "$run/ftp/logs" "$1/C:/Windows/System32"
gcc -shared -fPIC -o "$run/libkernel32.so" "$root/stubs/kernel32/kernel32.c"
: "${REGISTRY:=$run/registry}"
[ -d "$REGISTRY" ] || cp -r "$root/stubs/registry" "$REGISTRY"
ln -sfn "$root/stubs/Tools" "$1/Tools"
touch "$1/C:/Windows/System32/mstscax.dll"
export LD_LIBRARY_PATH=$run MONO_IOMAP=all MONO_REGISTRY_PATH=$REGISTRY PATH=$root/stubs:$PATH
export http_proxy=http://127.0.0.1:8899
# The SMTP server's own certificate for 127.0.0.1, trusted by Mono through a store under run/.
export XDG_CONFIG_HOME=$run/config
[ -f "$run/smtp.pem" ] || { openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=127.0.0.1 \
    -addext subjectAltName=IP:127.0.0.1 -keyout "$run/smtp.key" -out "$run/smtp.pem" 2>/dev/null &&
    cert-sync --user "$run/smtp.pem" >/dev/null; }

pgrep -x cupsd >/dev/null || cupsd
for i in 1 2 3 4 5; do lpadmin -p VAPrinter -E -v file:///dev/null && break; sleep 1; done
pkill -x VaSvr.exe && sleep 0.5
vap=$REGISTRY/LocalMachine/system/currentcontrolset/control/terminal\ server/wds/vapwd/tds/tcp/values.xml
setsid VaSvr.exe $(sed -n 's/^Port=\([0-9]*\).*/\1/p' "$root/stubs/VaSvr.ini") \
    $(tr -d '\n' <"$vap" | sed 's/.*"PortNumber"[^>]*>\([0-9]*\)<.*/\1/') >"$run/VaSvr.log" 2>&1 &
pgrep -f smtp-server.py >/dev/null || setsid "$root/stubs/smtp-server.py" "$run/mail" "$run/smtp.pem" \
    "$run/smtp.key" >"$run/smtp.log" 2>&1 &
pgrep -f pyftpdlib >/dev/null || setsid /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -w \
    -d "$run/ftp" -u va -P va_ftp >"$run/ftp.log" 2>&1 &
pgrep -f update-site.py >/dev/null || setsid "$root/stubs/update-site.py" 8899 \
    "$root/stubs/version.html" >"$run/update-site.log" 2>&1 &
sleep 1
