#!/usr/bin/python3
# Stand-in for the mail server: aiosmtpd on 127.0.0.1:25 that stores mail as a maildir in the
# folder given. It requires STARTTLS, with the certificate and key given, and a login as user va,
# password va_mail. TLS 1.0 is let in: Mono's SmtpClient offers no later version.
import ssl, sys, time
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult

folder, cert, key = sys.argv[1:]
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.minimum_version = ssl.TLSVersion.MINIMUM_SUPPORTED
context.set_ciphers('DEFAULT@SECLEVEL=0')
context.load_cert_chain(cert, key)


def login(server, session, envelope, mechanism, auth_data):
    return AuthResult(success=(auth_data.login, auth_data.password) == (b'va', b'va_mail'), handled=False)


Controller(Mailbox(folder), hostname='127.0.0.1', port=25, tls_context=context, require_starttls=True,
           authenticator=login, auth_required=True).start()
while True:
    time.sleep(3600)
