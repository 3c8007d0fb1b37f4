#!/usr/bin/env bash
# Serves an ASP.NET WebForms site folder on 127.0.0.1:<port>: nginx (own configuration, pid and
# logs in a temporary folder, in the foreground) passes every request to fastcgi-mono-server4 on
# 127.0.0.1:<fastcgi-port> (default <port>+1000). Stopping this script stops both.
# usage: scripts/serve-site.sh <site-folder> <port> [<fastcgi-port>]
set -u
site=$(cd "$1" && pwd); port=$2; fcgi=${3:-$(($2 + 1000))}
export MONO_IOMAP=all
tmp=$(mktemp -d)
# nginx's workers (user nobody under root) buffer large request bodies in $tmp/body.
chmod 711 "$tmp"
cat >"$tmp/nginx.conf" <<CONF
daemon off;
pid $tmp/nginx.pid;
error_log $tmp/error.log;
events {}
http {
    access_log $tmp/access.log;
    client_body_temp_path $tmp/body;
    fastcgi_temp_path $tmp/fastcgi;
    proxy_temp_path $tmp/proxy;
    uwsgi_temp_path $tmp/uwsgi;
    scgi_temp_path $tmp/scgi;
    server {
        listen 127.0.0.1:$port;
        root $site;
        index Default.aspx;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$fcgi;
        }
    }
}
CONF
pids=()
stop() { kill "${pids[@]}" 2>/dev/null; wait; rm -rf "$tmp"; }
trap stop EXIT
trap 'exit 0' INT TERM
fastcgi-mono-server4 /applications=/:"$site"/ /socket=tcp:127.0.0.1:"$fcgi" & pids+=($!)
nginx -e "$tmp/error.log" -p "$tmp" -c "$tmp/nginx.conf" & pids+=($!)
echo "serving $site on http://127.0.0.1:$port/ (fastcgi 127.0.0.1:$fcgi)"
wait
