#!/bin/bash
# MyTunesCS: ./run.sh start | stop | test
#   start: installs what is missing, builds, starts the SQL Server stand-in, fastcgi-mono-server4 and nginx
#   stop:  stops what start started
#   test:  starts all that on a new data folder with a mail server, runs the tests, then stops it
# The data folder (the database, the music folder of SongPath and the logs) is $MYTUNES_DATA, else ./data.
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
DATA=${MYTUNES_DATA:-$ROOT/data}
PACKAGES="mono-runtime mono-mcs mono-fastcgi-server4 libmono-system-web4.0-cil libmono-system-data4.0-cil
	libmono-system-drawing4.0-cil libmono-i18n4.0-all libgdiplus nginx-light curl python3"

start() {
	dpkg -s $PACKAGES > /dev/null 2>&1 || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $PACKAGES; }
	dotnet build "$ROOT/src/MyTunesCS.csproj" -nologo -v q
	dotnet build "$ROOT/stubs/SqlServer/SqlServer.csproj" -nologo -v q -o "$ROOT/stubs/SqlServer/bin/out"
	mkdir -p "$DATA/music"
	cd "$DATA"
	port=$(sed -n 's/.*Data Source=[^;,]*,\([0-9]*\).*/\1/p' "$ROOT/src/Web.config")
	nohup dotnet "$ROOT/stubs/SqlServer/bin/out/SqlServer.dll" "$port" MyTunes.db "$ROOT/src/MyTunes.sql" > sqlserver.log 2>&1 &
	echo $! > sqlserver.pid
	until (echo > "/dev/tcp/127.0.0.1/$port") 2> /dev/null; do sleep 0.5; done
	MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/MyTunesCS:"$ROOT/src" /socket=tcp:127.0.0.1:9000 > fastcgi.log 2>&1 &
	echo $! > fastcgi.pid
	nginx -p "$DATA" -c "$ROOT/nginx.conf"
	for i in $(seq 120); do
		curl -sf -o /dev/null http://127.0.0.1:8080/MyTunesCS/Login.aspx && break
		sleep 1
	done
	echo "MyTunesCS: http://127.0.0.1:8080/MyTunesCS/"
}

stop() {
	nginx -p "$DATA" -c "$ROOT/nginx.conf" -s stop 2> /dev/null || true
	for service in fastcgi sqlserver smtp; do
		[ -f "$DATA/$service.pid" ] && kill "$(cat "$DATA/$service.pid")" 2> /dev/null || true
		rm -f "$DATA/$service.pid"
	done
}

case "$1" in
	start) start ;;
	stop) stop ;;
	test)
		export MYTUNES_DATA=$(mktemp -d)
		DATA=$MYTUNES_DATA
		trap stop EXIT
		python3 -u -m smtpd -n -c DebuggingServer 127.0.0.1:25 > "$DATA/mail.log" 2>&1 &
		echo $! > "$DATA/smtp.pid"
		rm -f "$ROOT"/src/images/albumart/*.jpg "$ROOT"/src/images/albumart/Thumbnails/*.jpg
		start
		dotnet test "$ROOT/tests" ;;
	*) echo "usage: $0 start | stop | test"; exit 1 ;;
esac
