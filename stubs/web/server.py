#!/usr/bin/env python3
"""Stand-in for the web services the program calls: the four map tile services, the address
search (geocode) and the place search. The program reaches it as its HTTP proxy (http_proxy), so
the hosts in its code stay as written; the server answers by the request's host and path.
Tiles are plain generated PNGs (a colour from the tile's numbers and a border line); searches
answer from places.txt beside this file. Port: STUB_PORT (default 8089), on 127.0.0.1 only."""
import os
import re
import struct
import sys
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs, unquote_to_bytes
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))

TILE_PATHS = [
    ("imap.local.naver.com", re.compile(r"^/themap/LEVEL(\d\d)/(\d+)-(\d+)/(\d+)-(\d+)\.png$")),
    ("imap.daum.net", re.compile(r"^/staticmap/mapdata/L(\d+)/(-?\d+)/(-?\d+)\.png$")),
    ("mapimg.cyworld.nate.com", re.compile(r"^/(\d+)/(\d+)/(-?\d+)\.png$")),
]


def load_places():
    places = []
    with open(os.path.join(HERE, "places.txt"), encoding="utf-8") as f:
        for line in f:
            if line.strip() and not line.startswith("#"):
                name, address, phone, desc, x, y = line.rstrip("\n").split("|")
                places.append({"name": name, "address": address, "phone": phone,
                               "desc": desc, "x": x, "y": y})
    return places


def png(width, height, color, border):
    """A width x height RGB PNG filled with color, with a one-pixel border line."""
    rows = []
    edge = bytes(border) * width
    inner = bytes(border) + bytes(color) * (width - 2) + bytes(border)
    for y in range(height):
        rows.append(b"\0" + (edge if y in (0, height - 1) else inner))

    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))

    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(b"".join(rows))) + chunk(b"IEND", b""))


def tile(key):
    """The tile for a key such as 'naver/01/1210/2156': its colour comes from the numbers."""
    h = zlib.crc32(key.encode())
    color = (100 + h % 150, 100 + (h >> 8) % 150, 100 + (h >> 16) % 150)
    return png(256, 256, color, (40, 40, 40))


class Handler(BaseHTTPRequestHandler):
    places = load_places()

    def send(self, status, body, content_type):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        url = urlsplit(self.path)
        host = url.hostname or self.headers.get("Host", "").split(":")[0]
        for tile_host, pattern in TILE_PATHS:
            match = pattern.match(url.path)
            if host == tile_host and match:
                return self.send(200, tile(tile_host + "/" + "/".join(match.groups())), "image/png")
        query = parse_qs(url.query)
        if host == "kh.google.com" and url.path == "/kh" and re.match(r"^t[qrst]*$", query.get("t", [""])[0]):
            return self.send(200, tile("google/" + query["t"][0]), "image/png")
        if host == "maps.naver.com" and url.path == "/api/geocode.php":
            return self.geocode(self.raw_param(url.query, "query").decode("euc-kr"))
        if host == "openapi.naver.com" and url.path == "/search" and query.get("target") == ["local"]:
            return self.local(self.raw_param(url.query, "query").decode("utf-8"),
                              int(query.get("start", ["1"])[0]), int(query.get("display", ["10"])[0]))
        self.send(404, b"not found", "text/plain")

    @staticmethod
    def raw_param(query, name):
        for part in query.split("&"):
            key, _, value = part.partition("=")
            if key == name:
                return unquote_to_bytes(value.replace("+", " "))
        return b""

    def geocode(self, text):
        found = [p for p in self.places if text and text in p["address"]]
        xml = '<?xml version="1.0" encoding="euc-kr" ?>\n<geocode>\n<total>%d</total>\n' % len(found)
        for p in found:
            xml += "<item>\n<point>\n<x>%s</x>\n<y>%s</y>\n</point>\n<address>%s</address>\n</item>\n" % (
                p["x"], p["y"], escape(p["address"]))
        xml += "</geocode>\n"
        self.send(200, xml.encode("euc-kr"), "text/xml; charset=euc-kr")

    def local(self, text, start, display):
        found = [p for p in self.places if text and text in p["name"]]
        page = found[start - 1:start - 1 + display] if start >= 1 else []
        xml = '<?xml version="1.0" encoding="UTF-8"?>\n<rss version="2.0">\n<channel>\n'
        xml += "<total>%d</total>\n<start>%d</start>\n<display>%d</display>\n" % (len(found), start, len(page))
        for p in page:
            xml += ("<item>\n<title>%s</title>\n<description>%s</description>\n<telephone>%s</telephone>\n"
                    "<address>%s</address>\n<mapx>%s</mapx>\n<mapy>%s</mapy>\n</item>\n") % (
                escape(p["name"]), escape(p["desc"]), escape(p["phone"]), escape(p["address"]), p["x"], p["y"])
        xml += "</channel>\n</rss>\n"
        self.send(200, xml.encode("utf-8"), "text/xml; charset=utf-8")

    def log_message(self, fmt, *args):
        sys.stderr.write("%s\n" % (fmt % args))


if __name__ == "__main__":
    port = int(os.environ.get("STUB_PORT", "8089"))
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
