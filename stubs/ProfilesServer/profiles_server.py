#!/usr/bin/env python3
"""Stand-in for the player-profile web service (own code, written from the game's call).

    profiles_server.py <ids.json> [port]     ids.json: {"<clientServiceId>": "<nickname>", ...}

Listens on 127.0.0.1 only (port 8765 by default, 0 picks a free one) and prints its base URL.
GET .../<clientServiceId> answers {"nickname": "..."} for a known id, 404 otherwise."""
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

with open(sys.argv[1]) as f:
    NAMES = json.load(f)


class Profiles(BaseHTTPRequestHandler):
    def do_GET(self):
        key = self.path.rstrip("/").rsplit("/", 1)[-1]
        body = json.dumps({"nickname": NAMES[key]}).encode() if key in NAMES else b""
        self.send_response(200 if key in NAMES else 404)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


server = HTTPServer(("127.0.0.1", int(sys.argv[2]) if len(sys.argv) > 2 else 8765), Profiles)
print("http://127.0.0.1:%d/profiles/" % server.server_address[1], flush=True)
server.serve_forever()
