# Writes the placeholder content listed in placeholders.txt with the workplace's mkcontent.py,
# which reads one asset a line; this wrapper only lets a name hold spaces (written in quotes).
import importlib.util, os, shlex, sys, tempfile

here = os.path.dirname(os.path.abspath(__file__))
spec = importlib.util.spec_from_file_location("mkcontent", os.path.join(here, "../../shared/tools/mkcontent.py"))
mkcontent = importlib.util.module_from_spec(spec)
spec.loader.exec_module(mkcontent)

plain, spaced = [], []
for line in open(os.path.join(here, "placeholders.txt"), encoding="utf-8"):
    parts = shlex.split(line.split("#", 1)[0].replace("\\", "/"))
    (spaced if any(" " in p for p in parts) else plain).append(parts)

with tempfile.NamedTemporaryFile("w", suffix=".txt", delete=False) as manifest:
    manifest.write("\n".join(" ".join(p) for p in plain if p))
mkcontent.main(here, manifest.name)
os.unlink(manifest.name)

for kind, name, *args in spaced:
    path = os.path.join(here, name + ".xnb")
    if kind == "song":
        ogg, ms = mkcontent.silent_ogg(float(args[0]) if args else 2.0)
        mkcontent.write(os.path.join(here, name + ".ogg"), ogg)
        mkcontent.write(path, mkcontent.song_xnb(os.path.basename(name) + ".ogg", ms))
    else:
        mkcontent.write(path, mkcontent.sound_xnb(int(args[0]) if args else 100))
