#!/bin/bash
# Points the names the app fixes (demo-config.example, mail.empresa.example) at this machine and makes a
# self-signed certificate for them that the system trusts. Run as root; idempotent.
set -e
NAMES="demo-config.example mail.empresa.example"
DIR=/etc/zendara-standin
grep -q "demo-config.example" /etc/hosts || echo "127.0.0.1 $NAMES" >> /etc/hosts
need=""
which openssl >/dev/null 2>&1 || need="$need openssl"
dpkg -s ca-certificates >/dev/null 2>&1 || need="$need ca-certificates"
if [ -n "$need" ]; then apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need; fi
mkdir -p $DIR
if [ ! -f $DIR/standin.pfx ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=demo-config.example" \
        -addext "subjectAltName=DNS:demo-config.example,DNS:mail.empresa.example" \
        -addext "basicConstraints=critical,CA:TRUE" \
        -keyout $DIR/standin.key -out $DIR/standin.crt 2>/dev/null
    openssl pkcs12 -export -out $DIR/standin.pfx -inkey $DIR/standin.key -in $DIR/standin.crt -passout pass:
fi
if ! cmp -s $DIR/standin.crt /usr/local/share/ca-certificates/zendara-standin.crt; then
    cp $DIR/standin.crt /usr/local/share/ca-certificates/zendara-standin.crt
    update-ca-certificates >/dev/null
fi
echo "hosts.sh: names point at 127.0.0.1, certificate in $DIR"
