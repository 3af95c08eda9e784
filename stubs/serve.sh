#!/usr/bin/env bash
# 升级服务器的替身(stub):生成升级包 SEM4008.zip(主程序替身、配置、db/Update.DB),在 127.0.0.1:8000 提供 stubs/server。
set -e
cd "$(dirname "$0")/release"
mcs -r:System.Configuration -out:SEM4008.exe SEM4008.cs
rm -f db/Update.DB ../server/updates/SEM4008.zip
python3 -c "import sqlite3; sqlite3.connect('db/Update.DB').executescript(open('db/Update.sql').read())"
python3 -m zipfile -c ../server/updates/SEM4008.zip SEM4008.exe SEM4008.exe.config db
cd ../server && exec python3 -m http.server 8000 --bind 127.0.0.1
