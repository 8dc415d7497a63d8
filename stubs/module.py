#!/usr/bin/env python3
"""Stand-in for the radio module, which these machines lack. module.sh joins its stdin and stdout
to the pty that E22 opens. It holds a local and a remote set of 9 parameter bytes and the product
info from its command line, answers C1 00 09, C0 00 09 + 9 bytes and C1 80 07 (behind CF CF, for
the remote module) from that state, and prints each frame it gets and sends on stderr.
Usage: module.py [family [frequency [power]]]; the defaults 0x22 4 22 give E22-400T22S."""
import os
import sys

family, frequency, power = (int(a, 0) for a in (sys.argv[1:] + ["0x22", "4", "22"][len(sys.argv) - 1:])[:3])
info = bytes([family >> 8, family & 0xFF, 0x10, frequency, power, 2, 23])  # version 16, 2.4Kbps, channel 23
held = [bytearray([0, 0, 0, 0x62, 0, 23, 3, 0, 0]) for _ in range(2)]  # local, remote: factory values
READ, INFO, WRITE = b"\xc1\x00\x09", b"\xc1\x80\x07", b"\xc0\x00\x09"
HEADS = [p + h for p in (b"", b"\xcf\xcf") for h in (READ, INFO, WRITE)]


def show(what, frame):
    print(what, frame.hex(" "), file=sys.stderr, flush=True)


buf = b""
while True:
    data = os.read(0, 256)
    if not data:
        break
    buf += data
    while buf:
        head = next((h for h in HEADS if buf.startswith(h)), None)
        if head is None:
            if any(h.startswith(buf) for h in HEADS):
                break  # wait for the rest of a header
            buf = buf[1:]
            continue
        size = len(head) + (9 if head.endswith(WRITE) else 0)
        if len(buf) < size:
            break
        frame, buf = buf[:size], buf[size:]
        show("got ", frame)
        remote = len(head) == 5
        if head.endswith(WRITE):
            held[remote][:] = frame[-9:]
        answer = head[:-3] + (INFO + info if head.endswith(INFO) else READ + bytes(held[remote]))
        os.write(1, answer)
        show("sent", answer)
