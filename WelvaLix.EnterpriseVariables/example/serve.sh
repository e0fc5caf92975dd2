#!/usr/bin/env bash
# Serves this example on 127.0.0.1:PORT (default 8090): fastcgi-mono-server4 runs the ASP.NET
# application, nginx passes it the requests. Stops both on Ctrl+C.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${1:-8090}
run=$(mktemp -d)
fastcgi-mono-server4 /applications=/:"$here" /socket=tcp:127.0.0.1:$((port + 1)) &
trap 'kill $! 2>/dev/null; rm -rf "$run"' EXIT
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:$port;
    root $here;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$((port + 1));
    }
  }
}
CONF
nginx -c "$run/nginx.conf"
