#!/usr/bin/env python3
"""git merge driver for build/Excluded.props: a file stays out only where neither side took it off
the list; files that either side put on the list stay on it; where
only one side changed a line's reason, its reason is kept.  Usage (from .git/config):
  [merge "excluded"] driver = python3 build/merge-excluded.py %O %A %B"""
import re, sys

LINE = re.compile(r'^    <(Compile|Page) Remove="([^"]+)" />')


def entries(path):
    head, body, tail = [], {}, []
    for line in open(path, encoding="utf-8").read().splitlines():
        m = LINE.match(line)
        if m:
            body[m.group(2)] = line
        elif body:
            tail.append(line)
        else:
            head.append(line)
    return head, body, tail


base, ours, theirs = (entries(p) for p in sys.argv[1:4])
b, o, t = base[1], ours[1], theirs[1]
merged = {k: (t[k] if k in t and v == b.get(k) else v) for k, v in o.items() if k in t or k not in b}
merged.update({k: v for k, v in t.items() if k not in b and k not in merged})
with open(sys.argv[2], "w", encoding="utf-8") as f:
    f.write("\n".join(ours[0] + [merged[k] for k in sorted(merged)] + ours[2]) + "\n")
