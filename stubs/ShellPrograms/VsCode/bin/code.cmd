#!/bin/sh
# Stands in for VS Code's command line script (bin/code.cmd on PATH), by which 006_RasonExceltest
# finds the editor; the window runs it through cmd.exe only to install an extension, which this
# stand-in refuses.
echo "code.cmd: extensions cannot be installed here ($*)" >&2
exit 1
