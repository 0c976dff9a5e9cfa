#!/usr/bin/env python3
"""Stand-in for the board's flasher, vflash.cmd, which TerminalForm.ProgramVM2Flash runs through
cmd.exe (stubs/flasher/cmd.exe) while the IDE has the serial port closed:

    vflash.cmd FILE.s19 -p PORT [-e auto]

It checks every line of FILE as a Motorola S-record - "S", a type digit, then hex bytes: the
count of the bytes after it, the address (2 bytes for S0, S1, S5, S9; 3 for S2, S8; 4 for S3,
S7), data, and a checksum, the ones' complement of the low byte of the sum of the count, address
and data bytes - and the file must end with an S7, S8 or S9 record. A bad file is refused
("vflash: FILE line N: fault", exit status 1) before the port is touched.

Then it opens PORT (a path; Mono and this stand-in take a port name relative to the working
folder, where the board stand-in links it), sets it raw at the VM2's 115200 baud, and sends
"Flash" CR - "Flash auto" CR with -e auto, which erases only what the records overwrite - and
the records, each ending in CR, as the board stand-in (stubs/board/board.py) takes them. It
prints the board's answer and ends with 0 when the answer is "Flashed ...", else 1.
"""
import argparse
import os
import re
import select
import sys
import termios
import time
import tty

ADDRESS_BYTES = {"0": 2, "1": 2, "2": 3, "3": 4, "5": 2, "7": 4, "8": 3, "9": 2}


def fault(record):
    if not re.fullmatch(r"S[0-9]([0-9A-Fa-f]{2})+", record) or record[1] not in ADDRESS_BYTES:
        return "not an S-record"
    data = bytes.fromhex(record[2:])
    if data[0] != len(data) - 1 or data[0] < ADDRESS_BYTES[record[1]] + 1:
        return "count does not fit the record"
    if sum(data) & 0xFF != 0xFF:
        return "checksum"
    return None


def main():
    parser = argparse.ArgumentParser(description="Stand-in for the VM2 flasher.")
    parser.add_argument("file")
    parser.add_argument("-p", dest="port", required=True)
    parser.add_argument("-e", dest="erase", choices=["auto"])
    args = parser.parse_args()

    with open(args.file, encoding="latin-1") as f:
        records = [(n, line.strip()) for n, line in enumerate(f, 1) if line.strip()]
    for n, record in records:
        problem = fault(record)
        if problem:
            sys.exit("vflash: %s line %d: %s" % (args.file, n, problem))
    if not records or records[-1][1][:2] not in ("S7", "S8", "S9"):
        sys.exit("vflash: %s: no S7, S8 or S9 record at the end" % args.file)

    port = os.open(args.port, os.O_RDWR | os.O_NOCTTY)
    tty.setraw(port)
    attributes = termios.tcgetattr(port)
    attributes[4] = attributes[5] = termios.B115200
    termios.tcsetattr(port, termios.TCSANOW, attributes)
    data = ("Flash" + (" auto" if args.erase else "") + "\r" + "".join(r + "\r" for _, r in records)).encode("latin-1")
    while data:
        data = data[os.write(port, data):]
    # The board echoes the command line, then answers once the last record is in, and prompts.
    answer, end = "", time.time() + 30
    while not answer.endswith("\r\n> ") and time.time() < end:
        if select.select([port], [], [], 0.1)[0]:
            answer += os.read(port, 4096).decode("latin-1")
    os.close(port)
    reply = answer[:-len("\r\n> ")].rpartition("\r\n")[2] if answer.endswith("\r\n> ") else ""
    print("vflash:", reply or "no answer from the board")
    sys.exit(0 if reply.startswith("Flashed") else 1)


if __name__ == "__main__":
    main()
