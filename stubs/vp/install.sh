#!/usr/bin/env bash
# Stand-in for the CENTUM VP installer: writes the registry values that the add-on reads, pointing at this folder
# (stubs/vp, with INSTALL/Trev.txt and a patch file), into Mono's registry store: $MONO_REGISTRY_PATH, else Mono's default.
set -eu
top=$(cd "$(dirname "$0")" && pwd)
store=${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/welbetor
write() { # <key folder> <value name> <value>
  mkdir -p "$store/$1"
  local value=${3//&/&amp;}; value=${value//</&lt;}; value=${value//>/&gt;}
  printf '<values>\n<value name="%s" type="string">%s</value>\n</values>\n' "$2" "$value" > "$store/$1/values.xml"
}
write centumproductinfo Product_Reg CENTUMVP
write centumvp/installer PackageGroup CENTUMVP
write centumvp/common TOP "$top"
echo "CENTUM VP stand-in installed: TOP=$top, registry ${MONO_REGISTRY_PATH:-/etc/mono/registry}"
