#!/usr/bin/env bash
# Stand-in for the corporate Active Directory: provisions a throwaway Samba AD DC (realm CORP.TEST),
# seeds it from seed.ldif beside this script and serves LDAP on 127.0.0.1:389. Reuses a DC already up.
set -eu
dir=${DC_DIR:-/tmp/lightldap-dc}
up() { ldapsearch -x -H ldap://127.0.0.1 -D Administrator@corp.test -w 'Adm1n!Pass' -b '' -s base >/dev/null 2>&1; }
if up; then echo "DC already up"; exit 0; fi
rm -rf "$dir"
samba-tool domain provision --targetdir="$dir" --realm=CORP.TEST --domain=CORP --adminpass='Adm1n!Pass' \
  --dns-backend=NONE --option="interfaces = lo" --option="bind interfaces only = yes" \
  --option="server services = ldap, kdc" >"$dir.provision.log" 2>&1
sed -i '/^\[global\]/a \	ldap server require strong auth = no\n\told password allowed period = 0' "$dir/etc/smb.conf"
setsid samba -s "$dir/etc/smb.conf" -i -M single </dev/null >"$dir.log" 2>&1 &
for i in $(seq 60); do up && break; sleep 1; done
ldapmodify -x -H ldap://127.0.0.1 -D Administrator@corp.test -w 'Adm1n!Pass' -f "$(dirname "$0")/seed.ldif" >/dev/null
echo "DC up on 127.0.0.1:389"
