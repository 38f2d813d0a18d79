#!/usr/bin/env python3
"""Stand-in for the web image search that lanvatec.util.MediaGrabber asks, a server that is not
reachable here. It is an HTTP proxy: point http_proxy at it. It answers the three requests the
grabber makes, from a folder of images:
- the results page for images?q=QUERY: every image of the folder whose file name holds each word
  of the query (case-insensitive), listed as src=/images?q=tbn:ID:HOST/FILE;
- the thumbnail, images?q=tbn:ID:HOST/FILE;
- the original, http://HOST/FILE.
Nothing found gives a page with no results.

usage: imagesearch.py FOLDER [PORT]    (port 8765 when none is given; it listens on 127.0.0.1)
"""
import mimetypes
import os
import sys
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

IMAGE_HOST = "images.local"
IMAGE_TYPES = (".png", ".jpg", ".jpeg", ".gif", ".bmp")
# The grabber reads a page only when it holds more than four img tags.
FILLER = '<img src=/spacer.gif width=1 height=1>' * 4


class ImageSearch(BaseHTTPRequestHandler):
    folder = "."
    # Keep-alive, as a web server answers: a client that leaves a response open holds a connection.
    protocol_version = "HTTP/1.1"

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        query = urllib.parse.parse_qs(url.query).get("q", [None])[0]
        if url.path == "/images" and query is not None:
            if query.startswith("tbn:"):
                self.send_image(query.split(":", 2)[2].partition("/")[2])
            else:
                self.send_results(query)
        else:
            self.send_image(urllib.parse.unquote(url.path))

    def send_results(self, query):
        words = query.lower().split()
        names = sorted(name for name in os.listdir(self.folder)
                       if name.lower().endswith(IMAGE_TYPES) and words
                       and all(word in name.lower() for word in words))
        if names:
            results = "".join('<a href=/imgres><img src=/images?q=tbn:%d:%s/%s width=100 height=100></a>'
                              % (number, IMAGE_HOST, urllib.parse.quote(name))
                              for number, name in enumerate(names))
            body = "<html><body>%s%s</body></html>" % (FILLER, results)
        else:
            body = "<html><body>Your search did not match any images.</body></html>"
        self.send(200, "text/html", body.encode("ascii"))

    def send_image(self, name):
        path = os.path.join(self.folder, os.path.basename(name))
        if not os.path.isfile(path):
            self.send(404, "text/plain", b"not found")
            return
        with open(path, "rb") as image:
            self.send(200, mimetypes.guess_type(path)[0] or "application/octet-stream", image.read())

    def send(self, status, content_type, body):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


def main():
    if len(sys.argv) < 2:
        sys.exit(__doc__)
    ImageSearch.folder = sys.argv[1]
    port = int(sys.argv[2]) if len(sys.argv) > 2 else 8765
    ThreadingHTTPServer(("127.0.0.1", port), ImageSearch).serve_forever()


if __name__ == "__main__":
    main()
