#!/usr/bin/env bash
# Sets up, in run/, the install state that the wizard reads on an Exchange server: the registry
# entry of Exchange 2010 (MONO_REGISTRY_PATH), a copy of the sample organization with this
# machine's name (EXCHANGE_STANDIN_DATA), and the servers' certificate in the local machine's My
# store. Then starts the built wizard in run/, under xvfb-run when there is no display.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
run=$root/run
export MONO_REGISTRY_PATH=$run/registry
key="$MONO_REGISTRY_PATH/LocalMachine/software/microsoft/windows/currentversion/uninstall/microsoft exchange v14"
mkdir -p "$key"
printf '<values>\n<value name="DisplayVersion" type="string">14.3.123.4</value>\n</values>\n' > "$key/values.xml"
export EXCHANGE_STANDIN_DATA=$run/organization.xml
sed "s/__MACHINE__/$(uname -n)/g" "$root/stubs/organization.xml" > "$EXCHANGE_STANDIN_DATA"
certmgr -add -c -m My "$root/stubs/mail.corp.local.crt" > /dev/null
cd "$run"
if [ -n "$DISPLAY" ]; then
    exec mono "$root/src/bin/Debug/net48/VelteTo.exe"
fi
exec xvfb-run -a -s "-screen 0 1024x768x24" mono "$root/src/bin/Debug/net48/VelteTo.exe"
