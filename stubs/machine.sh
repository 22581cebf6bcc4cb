#!/bin/sh
# Stand-in for the Windows machine the setup is installed on, laid out anew under the folder
# given (default /tmp/precisioncad-machine): AutoCAD 2002 (a folder holding an empty acad.exe,
# its product key under HKLM\Software\AutoDesk\AutoCAD\R15.0 with AcadLocation), PowerDesk 8's
# path value and the Uninstall key Windows always has. The registry is Mono's store in
# <folder>/registry: start the setup with MONO_REGISTRY_PATH pointing there.
set -e
root=$(realpath -m "${1:-/tmp/precisioncad-machine}")
registry="$root/registry/LocalMachine/software"
autocad="$root/Program Files/AutoCAD 2002"
powerdesk="$root/Program Files/Matrox/PowerDesk8"

# key FOLDER NAME VALUE: a key holding one string value.
key()
{
	mkdir -p "$1"
	printf '<values>\n<value name="%s"\ntype="string">%s</value>\n</values>\n' "$2" "$3" > "$1/values.xml"
}

rm -rf "$root/registry" "$root/Program Files"
mkdir -p "$autocad" "$powerdesk" "$registry/microsoft/windows/currentversion/uninstall"
: > "$autocad/acad.exe"
key "$registry/autodesk/autocad/r15.0/acad-1:409" AcadLocation "$autocad"
key "$registry/matrox/powerdesk/version8/currentsettings/paths" PowerDesk "$powerdesk"
echo "MONO_REGISTRY_PATH=$root/registry"
