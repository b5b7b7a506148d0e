#!/usr/bin/env python3
"""Stands in for the game's config server: serves the files under root/ (beside this script) on 127.0.0.1.

Usage: python3 serve.py [PORT]   (default 8765). The game reaches it with http_proxy=http://127.0.0.1:PORT,
so requests come in proxy form ("GET http://host/root/p007/config.xml?3 HTTP/1.1"); plain paths work too.
Only the URL's path counts: host and query string are ignored.
"""
import http.server, os, sys, urllib.parse

HERE = os.path.dirname(os.path.abspath(__file__))


class Handler(http.server.SimpleHTTPRequestHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, directory=HERE, **kwargs)

    def send_head(self):
        self.path = urllib.parse.urlsplit(self.path).path or "/"
        if not self.path.startswith("/root/"):
            self.send_error(404)
            return None
        return super().send_head()

    def list_directory(self, path):
        self.send_error(404)
        return None


def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    server = http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("config server on http://127.0.0.1:%d/ serving %s" % (port, os.path.join(HERE, "root")), flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
