#!/usr/bin/env python3
"""Keeps build/Excluded.props, the list of library files that are out of the build.

  exclusions.py include PATH...  take these files (or every listed file under these folders) off the list
  exclusions.py prune            build Weldalio.csproj; put each file with a compile error back on the
                                 list with its first error as the reason; repeat until the build passes
  exclusions.py list [PREFIX]    print the listed files (under PREFIX) with their reasons
"""
import os, re, subprocess, sys

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
PROPS = os.path.join(ROOT, "build", "Excluded.props")
LINE = re.compile(r'^    <(Compile|Page) Remove="([^"]+)" /> <!-- (.*) -->$')
ERROR = re.compile(r"^(?:/[^(]*?/)?([0-9]{3}_[^(:]+)\((\d+),\d+\): error (CS\d+|MC\d+|XLS\d+): (.*?)(?: \[.*\])?$")


def read():
    head, entries, tail = [], {}, []
    for line in open(PROPS, encoding="utf-8").read().splitlines():
        m = LINE.match(line)
        if m:
            entries[m.group(2)] = (m.group(1), m.group(3))
        elif entries:
            tail.append(line)
        else:
            head.append(line)
    return head, entries, tail


def write(head, entries, tail):
    body = [f'    <{kind} Remove="{path}" /> <!-- {reason} -->' for path, (kind, reason) in sorted(entries.items())]
    with open(PROPS, "w", encoding="utf-8") as f:
        f.write("\n".join(head + body + tail) + "\n")


def short(code, msg):
    for pattern, form in ((r"The type or namespace name '([^']+)' does not exist in the namespace '([^']+)'", "missing {1}.{0}"),
                          (r"The type or namespace name '([^']+)' could not be found", "missing {0}"),
                          (r"The name '([^']+)' does not exist in the current context", "missing {0}")):
        m = re.search(pattern, msg)
        if m:
            return form.format(*m.groups())
    return f"{code} {msg[:90]}".replace("--", "-").replace('"', "'")


def include(paths):
    head, entries, tail = read()
    taken = [p for p in entries if any(p == q.rstrip("/") or p.startswith(q.rstrip("/") + "/") for q in paths)]
    for p in taken:
        del entries[p]
    write(head, entries, tail)
    print(f"{len(taken)} files taken off the list")


def prune():
    while True:
        out = subprocess.run(["dotnet", "build", os.path.join(ROOT, "Weldalio.csproj"), "-nologo", "-clp:NoSummary"],
                             capture_output=True, text=True).stdout
        failing = {}
        for line in out.splitlines():
            m = ERROR.match(line.strip())
            if not m:
                continue
            path = re.sub(r"\.g(\.i)?\.cs$", ".xaml", m.group(1))  # errors in the code generated from a .xaml
            if path not in failing:
                failing[path] = short(m.group(3), m.group(4))
        if not failing:
            if "error" in out and "Build FAILED" in out:
                print(out[-3000:])
                sys.exit(1)
            print("build passes")
            return
        head, entries, tail = read()
        if all(path in entries for path in failing):
            print(out[-3000:])
            sys.exit("the failing files are all on the list already: mend the error above by hand")
        for path, reason in failing.items():
            kind = "Page" if path.endswith(".xaml") else "Compile"
            entries[path] = (kind, reason)
            if path.endswith(".xaml.cs") and os.path.exists(os.path.join(ROOT, path[:-3])):
                entries[path[:-3]] = ("Page", "its code-behind does not compile yet")
            if path.endswith(".xaml") and os.path.exists(os.path.join(ROOT, path + ".cs")):
                entries[path + ".cs"] = ("Compile", "its view does not compile yet")
        write(head, entries, tail)
        print(f"{len(failing)} files put back on the list")


def show(prefix=""):
    for path, (_, reason) in sorted(read()[1].items()):
        if path.startswith(prefix):
            print(f"{path}\t{reason}")


if __name__ == "__main__":
    cmd = sys.argv[1] if len(sys.argv) > 1 else ""
    if cmd == "include":
        include(sys.argv[2:])
    elif cmd == "prune":
        prune()
    elif cmd == "list":
        show(sys.argv[2] if len(sys.argv) > 2 else "")
    else:
        print(__doc__)
        sys.exit(2)
