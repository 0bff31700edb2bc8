#!/bin/bash
# Stand-in for the RTU's diagnostic script /sbin/diag.sh (the unit's own script is not in this
# repository): reports the stand-in's state on standard output.
echo "Service report of $(hostname) at $(date -u '+%Y-%m-%d %H:%M:%S UTC')"
echo "Uptime: $(cut -d' ' -f1 /proc/uptime) s"
echo "Last update: $(cat /usr/kingfisher/var/update.txt 2>/dev/null || echo none)"
echo "Configuration files:"
ls -l /usr/config 2>/dev/null
echo "Disk:"
df -h / /tmp | tail -n +2
