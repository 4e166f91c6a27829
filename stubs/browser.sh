#!/bin/sh
# Stand-in for the default web browser: records the address it was started with, printing it and
# appending it to the log file $BROWSER_LOG (default: /tmp/browser.log).
echo "Browser opened: $1"
echo "$1" >> "${BROWSER_LOG:-/tmp/browser.log}"
