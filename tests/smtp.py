# SMTP receiver for the tests, on Debian's python3-aiosmtpd: it requires AUTH with the given user
# and password and stores each message it accepts in the given Maildir.
#   python3 smtp.py PORT MAILDIR USER PASSWORD
import sys
import time
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult

puerto, buzon, usuario, clave = sys.argv[1:5]


def autenticar(servidor, sesion, sobre, mecanismo, datos):
    return AuthResult(success=datos.login.decode() == usuario and datos.password.decode() == clave)


Controller(Mailbox(buzon), hostname="127.0.0.1", port=int(puerto), authenticator=autenticar,
           auth_require_tls=False, auth_required=True).start()
while True:
    time.sleep(3600)
