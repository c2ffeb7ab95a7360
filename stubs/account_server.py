"""Stand-in for the vendor's account server: answers the three account lookups over HTTP on
127.0.0.1 from a JSON data file. Usage: python3 account_server.py PORT [DATA_FILE]"""
import json
import os
import sys
from datetime import datetime
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlparse

DATA = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(__file__), "accounts.json")


def find(category, **match):
    with open(DATA, encoding="utf-8") as f:
        records = json.load(f)
    for r in records:
        if r["Category"] == category and any(r.get(k) == v for k, v in match.items()):
            # IsVip holds while the expiry is still ahead.
            return dict(r, IsVip=datetime.fromisoformat(r["Expired"]) > datetime.now())
    return None


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        body = None
        if url.path == "/account":
            body = find(q.get("category"), Id=q.get("id"), LoginId=q.get("id"))
        elif url.path == "/lenovo/account":
            body = find("Lenovo", Id=q.get("id"), LoginId=q.get("id"))
        elif url.path == "/lenovo/token":
            acc = find("Lenovo", Token=q.get("token"))
            body = acc and {"LenovoId": acc["LenovoId"], "Account": acc}
        data = json.dumps(body).encode("utf-8")
        self.send_response(200 if body else 404)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
