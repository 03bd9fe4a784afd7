# Shared by the stand-ins for Windows programs in this folder (sourced, not run): where this host's state lives
# ($WINDOWS_HOST, default ~/.windows-host, the registry stand-in's store included) and the request log.
WINDOWS_HOST="${WINDOWS_HOST:-$HOME/.windows-host}"
REGISTRY="$WINDOWS_HOST/registry"

# Appends "<time> <program> <arguments>" to $WINDOWS_HOST/requests.log.
record() {
  mkdir -p "$WINDOWS_HOST"
  printf '%s %s\n' "$(date -u +%Y-%m-%dT%H:%M:%SZ)" "$*" >> "$WINDOWS_HOST/requests.log"
}

# Prints the folder of a registry key (backslash path under a hive folder), matching names case-insensitively as
# the registry does; fails when the key does not exist.
registry_key() {
  local folder="$REGISTRY/$1" part next
  local IFS='\'
  for part in $2; do
    [ -n "$part" ] || continue
    next="$(find "$folder" -mindepth 1 -maxdepth 1 -type d -iname "$part" -print -quit 2>/dev/null)"
    [ -n "$next" ] || return 1
    folder="$next"
  done
  printf '%s\n' "$folder"
}

# Prints the string data of a value of a registry key folder (empty when missing).
registry_string() {
  local file
  file="$(find "$1" -mindepth 1 -maxdepth 1 -type f -iname "=$2" -print -quit 2>/dev/null)"
  [ -n "$file" ] || return 0
  sed -E 's/.*"data":"((\\.|[^"\\])*)".*/\1/; s/\\"/"/g; s/\\\\/\\/g' "$file"
}

# Prints the ids of processes whose program (for "dotnet X.dll", X) is named $1, with or without .exe.
process_ids() {
  local name="${1%.[eE][xX][eE]}" folder program
  local -a argv
  for folder in /proc/[0-9]*; do
    [ "${folder#/proc/}" != "$$" ] || continue
    mapfile -t -n 2 argv < <(tr '\0' '\n' < "$folder/cmdline" 2>/dev/null)
    [ "${#argv[@]}" -gt 0 ] || continue
    program="${argv[0]##*/}"
    [ "$program" = dotnet ] && [ -n "${argv[1]}" ] && program="${argv[1]##*/}"
    program="${program%.[eE][xX][eE]}"; program="${program%.[dD][lL][lL]}"
    [ "${program,,}" = "${name,,}" ] && printf '%s\n' "${folder#/proc/}"
  done
  return 0
}
