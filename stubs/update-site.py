#!/usr/bin/python3
# Stand-in for the maker's update site: an HTTP proxy (the program's http_proxy) on 127.0.0.1
# at the port given, that answers a GET of http://update.example/version.html with the page file
# given, and any other address with 404.
import http.server, sys

port, page = int(sys.argv[1]), sys.argv[2]


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        if self.path != 'http://update.example/version.html':
            self.send_error(404)
            return
        body = open(page, 'rb').read()
        self.send_response(200)
        self.send_header('Content-Type', 'text/html; charset=utf-8')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


http.server.HTTPServer(('127.0.0.1', port), Handler).serve_forever()
