#!/usr/bin/env python3
"""Stand-in for the Dropbox service and its sync of the desktop program's storage folder.

Usage: dropbox.py PORT ROOT [TOKEN]
Serves, on 127.0.0.1:PORT under /2, the part of the Dropbox HTTP API that the client app uses
(files/list_folder, get_metadata, delete_v2, upload, download) over the local folder ROOT, so a
Dropbox path /Folder/name is the file ROOT/Folder/name. With TOKEN, other bearer tokens get 401.
"""
import datetime, json, os, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

ROOT = os.path.abspath(sys.argv[2])
TOKEN = sys.argv[3] if len(sys.argv) > 3 else None


def local(path):
    return os.path.join(ROOT, path.strip("/"))


def entry(path):
    full = local(path)
    name = os.path.basename(full)
    if os.path.isdir(full):
        return {".tag": "folder", "name": name, "path_display": path, "path_lower": path.lower()}
    modified = datetime.datetime.utcfromtimestamp(os.path.getmtime(full)).strftime("%Y-%m-%dT%H:%M:%SZ")
    return {".tag": "file", "name": name, "path_display": path, "path_lower": path.lower(), "id": "id:" + name,
            "size": os.path.getsize(full), "client_modified": modified, "server_modified": modified}


class Handler(BaseHTTPRequestHandler):
    # Keeps connections open as the service does; under HTTP/1.0 the client could reuse a
    # connection that the stand-in was just closing.
    protocol_version = "HTTP/1.1"

    def answer(self, status, body, kind="application/json", headers=()):
        if not isinstance(body, bytes):
            body = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        for header in headers:
            self.send_header(*header)
        self.end_headers()
        self.wfile.write(body)

    def not_found(self):
        self.answer(409, {"error_summary": "path/not_found/..", "error": {".tag": "path", "path": {".tag": "not_found"}}})

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        if TOKEN is not None and self.headers.get("Authorization") != "Bearer " + TOKEN:
            return self.answer(401, b"invalid_access_token", "text/plain")
        function = self.path[len("/2/files/"):] if self.path.startswith("/2/files/") else ""
        arg = json.loads(self.headers.get("Dropbox-API-Arg") or body or b"{}")
        path = arg.get("path", "")
        if function == "upload":
            os.makedirs(os.path.dirname(local(path)), exist_ok=True)
            hidden = os.path.join(os.path.dirname(local(path)), "." + os.path.basename(path))
            with open(hidden, "wb") as f:
                f.write(body)
            os.replace(hidden, local(path))
            return self.answer(200, entry(path))
        if function in ("list_folder", "get_metadata", "delete_v2", "download") and not os.path.exists(local(path)):
            return self.not_found()
        if function == "list_folder":
            names = sorted(n for n in os.listdir(local(path)) if not n.startswith("."))
            return self.answer(200, {"entries": [entry(path + "/" + n) for n in names], "cursor": "0", "has_more": False})
        if function == "get_metadata":
            return self.answer(200, entry(path))
        if function == "delete_v2":
            metadata = entry(path)
            os.remove(local(path))
            return self.answer(200, {"metadata": metadata})
        if function == "download":
            with open(local(path), "rb") as f:
                data = f.read()
            return self.answer(200, data, "application/octet-stream", [("Dropbox-API-Result", json.dumps(entry(path)))])
        self.answer(400, b"unknown function", "text/plain")

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("Dropbox stand-in on http://127.0.0.1:%s/2 serving %s" % (sys.argv[1], ROOT), flush=True)
    server.serve_forever()
