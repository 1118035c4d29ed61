"""Builds the stand-in driver (ixtenor and the democlock product) as wheels, without the network, and packs
them as RICBox installs a plug-in's Python package: OUTDIR/democlock-<version>-<platform>.tar.gz."""

import base64
import hashlib
import io
import os
import platform
import sys
import tarfile
import zipfile

HERE = os.path.dirname(os.path.abspath(__file__))
VERSION = "1.1.0"


def wheel(package, requires=()):
    """The bytes of a pure-Python wheel of a package folder next to this script."""
    files = {}
    for root, dirs, names in os.walk(os.path.join(HERE, package)):
        dirs[:] = [d for d in dirs if d != "__pycache__"]
        for name in sorted(n for n in names if n.endswith(".py")):
            path = os.path.join(root, name)
            with open(path, "rb") as f:
                files[os.path.relpath(path, HERE).replace(os.sep, "/")] = f.read()
    info = "%s-%s.dist-info/" % (package, VERSION)
    files[info + "METADATA"] = ("Metadata-Version: 2.1\nName: %s\nVersion: %s\n" % (package, VERSION)
                                + "".join("Requires-Dist: %s\n" % r for r in requires)).encode()
    files[info + "WHEEL"] = b"Wheel-Version: 1.0\nGenerator: build.py\nRoot-Is-Purelib: true\nTag: py3-none-any\n"
    record = ["%s,sha256=%s,%d" % (name, base64.urlsafe_b64encode(hashlib.sha256(data).digest()).rstrip(b"=").decode(),
                                   len(data)) for name, data in files.items()]
    files[info + "RECORD"] = ("\n".join(record + [info + "RECORD,,"]) + "\n").encode()
    buffer = io.BytesIO()
    with zipfile.ZipFile(buffer, "w", zipfile.ZIP_DEFLATED) as z:
        for name, data in files.items():
            z.writestr(zipfile.ZipInfo(name, (2020, 1, 1, 0, 0, 0)), data, zipfile.ZIP_DEFLATED)
    return "%s-%s-py3-none-any.whl" % (package, VERSION), buffer.getvalue()


def platform_string():
    """As RICBox's Util.Runtime.PythonPlatformString."""
    x64 = platform.machine().lower() in ("x86_64", "amd64")
    if sys.platform == "win32":
        return "win_amd64" if x64 else "win32"
    return "manylinux1_x86_64" if x64 else "manylinux1_i686"


def main(outdir):
    os.makedirs(outdir, exist_ok=True)
    tarball = os.path.join(outdir, "democlock-%s-%s.tar.gz" % (VERSION, platform_string()))
    with tarfile.open(tarball, "w:gz") as tar:
        for name, data in (wheel("ixtenor"), wheel("democlock", ["ixtenor==" + VERSION])):
            entry = tarfile.TarInfo(name)
            entry.size = len(data)
            tar.addfile(entry, io.BytesIO(data))
    print(tarball)


if __name__ == "__main__":
    main(sys.argv[1] if len(sys.argv) > 1 else os.getcwd())
