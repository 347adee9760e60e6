#!/usr/bin/env bash
# Stand-in printer for the Print agent, which these machines lack: starts CUPS if it is not running
# and adds a queue (Booth-PDF by default, as the stand-in API's sample printer is named) on Debian's
# cups-pdf, so that each job becomes a PDF in the printing user's ~/PDF. Needs the Debian packages
# cups and printer-driver-cups-pdf; run as root:
#   bash stubs/cups-pdf-printer.sh [queue]
set -euo pipefail
queue="${1:-Booth-PDF}"

if ! lpstat -r | grep -q "is running"; then
    cupsd
    for _ in $(seq 50); do
        lpstat -r | grep -q "is running" && break
        sleep 0.1
    done
fi
lpadmin -p "$queue" -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpstat -p "$queue"
