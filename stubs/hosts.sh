#!/bin/bash
# Points the names the app fixes (demo-config.example, mail.empresa.example, docs.example) at this machine
# and makes a self-signed certificate for them that the system trusts. Run as root; idempotent.
set -e
NAMES="demo-config.example mail.empresa.example docs.example"
DIR=/etc/zendara-standin
for n in $NAMES; do
    grep -qw "$n" /etc/hosts || echo "127.0.0.1 $n" >> /etc/hosts
done
need=""
which openssl >/dev/null 2>&1 || need="$need openssl"
dpkg -s ca-certificates >/dev/null 2>&1 || need="$need ca-certificates"
if [ -n "$need" ]; then apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need; fi
mkdir -p $DIR
SAN=$(printf 'DNS:%s,' $NAMES)
# Made again when it lacks one of the names.
have=$(openssl x509 -in $DIR/standin.crt -noout -text 2>/dev/null || true)
fresh=1
for n in $NAMES; do [[ "$have" == *"DNS:$n"* ]] || fresh=0; done
if [ ! -f $DIR/standin.pfx ] || [ $fresh = 0 ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=demo-config.example" \
        -addext "subjectAltName=${SAN%,}" \
        -addext "basicConstraints=critical,CA:TRUE" \
        -keyout $DIR/standin.key -out $DIR/standin.crt 2>/dev/null
    openssl pkcs12 -export -out $DIR/standin.pfx -inkey $DIR/standin.key -in $DIR/standin.crt -passout pass:
fi
if ! cmp -s $DIR/standin.crt /usr/local/share/ca-certificates/zendara-standin.crt; then
    cp $DIR/standin.crt /usr/local/share/ca-certificates/zendara-standin.crt
    update-ca-certificates >/dev/null
fi
echo "hosts.sh: names point at 127.0.0.1, certificate in $DIR"
