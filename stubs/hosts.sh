#!/usr/bin/env bash
# Points the app's service host names at this machine, where stubs/Server listens on port 8087.
set -e
line="127.0.0.1 leave-service.example es.tellenex.example timesheet.example photos.example"
grep -qxF "$line" /etc/hosts || echo "$line" >> /etc/hosts
