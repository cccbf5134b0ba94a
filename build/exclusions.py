#!/usr/bin/env python3
"""Keeps build/Excluded.props, the list of library files that are out of the build, and the lists of
the product projects (PROJECTS below: each its own Excluded.props beside its csproj, whose paths are
relative to that folder). Every path given to or printed by this tool is relative to the root.

  exclusions.py include PATH...  take these files (or every listed file under these folders) off the list
  exclusions.py prune            build Weldalio.csproj, then each product project; put each file with a
                                 compile error back on its list with its first error as the reason;
                                 repeat until the builds pass
  exclusions.py list [PREFIX]    print the listed files (under PREFIX) with their reasons
"""
import os, re, subprocess, sys

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
# (folder of the files, their project, their list); the library project takes every other file.
PROJECTS = [("", "Weldalio.csproj", "build/Excluded.props"),
            ("032_ProductB2B/", "032_ProductB2B/Product.B2B.csproj", "032_ProductB2B/Excluded.props"),
            ("059_Product/", "059_Product/Product.Voyager.csproj", "059_Product/Excluded.props")]
LINE = re.compile(r'^    <(Compile|Page) Remove="([^"]+)" /> <!-- (.*) -->$')
ERROR = re.compile(r"^(?:/[^(]*?/)?([0-9]{3}_[^(:]+)\((\d+),\d+\): error (CS\d+|MC\d+|XLS\d+): (.*?)(?: \[.*\])?$")


def read_one(folder, props):
    head, entries, tail = [], {}, []
    for line in open(os.path.join(ROOT, props), encoding="utf-8").read().splitlines():
        m = LINE.match(line)
        if m:
            entries[folder + m.group(2)] = (m.group(1), m.group(3))
        elif tail or line.strip() == "</ItemGroup>":
            tail.append(line)
        else:
            head.append(line)
    return head, entries, tail


def read():
    """All lists as one: (the heads and tails of each list, every entry keyed by its root path)."""
    frames, entries = {}, {}
    for folder, _, props in PROJECTS:
        head, some, tail = read_one(folder, props)
        frames[props] = (head, tail)
        entries.update(some)
    return frames, entries, None


def list_of(path):
    return max((p for p in PROJECTS if path.startswith(p[0])), key=lambda p: len(p[0]))


def write(frames, entries, _):
    for folder, _, props in PROJECTS:
        head, tail = frames[props]
        body = [f'    <{kind} Remove="{path[len(folder):]}" /> <!-- {reason} -->'
                for path, (kind, reason) in sorted(entries.items()) if list_of(path)[2] == props]
        with open(os.path.join(ROOT, props), "w", encoding="utf-8") as f:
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
    for _, project, _ in PROJECTS:
        prune_one(project)


def prune_one(project):
    while True:
        out = subprocess.run(["dotnet", "build", os.path.join(ROOT, project), "-nologo", "-clp:NoSummary"],
                             capture_output=True, text=True).stdout
        failing = {}
        for line in out.splitlines():
            m = ERROR.match(line.strip())
            if not m:
                continue
            path = re.sub(r"^([0-9]{3}_[^/]+/)obj/[^/]+/(net[^/]*/)?", r"\1", m.group(1))  # a part project's own obj folder
            path = re.sub(r"\.g(\.i)?\.cs$", ".xaml", path)  # errors in the code generated from a .xaml
            if path not in failing:
                failing[path] = short(m.group(3), m.group(4))
        if not failing:
            if "error" in out and "Build FAILED" in out:
                print(out[-3000:])
                sys.exit(1)
            print(project, "builds")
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
