#!/usr/bin/env python3
"""Stand-in for the VM2 controller board (and the older VM1) on its serial line.

This machine has no board, so this program plays one on a pseudo-terminal: it opens a pty, links
the pty's slave at the path given on the command line, and answers whatever arrives there the
way the board's command line does. Everything it sends is computed from what it receives.

COMMAND LINE
    python3 board.py LINK [--vm1] [--record FILE]

    LINK           path of the symbolic link to the pty's slave; the IDE's port setting names it.
                   Mono's SerialPort opens a port name as a path relative to the working folder,
                   so a link named COM1 in the IDE's installation folder answers port "COM1".
                   An old link there is replaced; the link is removed when the stand-in ends
                   (SIGTERM, SIGINT, or the end of its standard input when that is a pipe).
    --vm1          play the older VM1 board: 38400 baud instead of 115200.
    --record FILE  append every byte received, untouched, to FILE.

    The stand-in keeps the slave open itself, so the IDE may close and reopen the port at will.
    Bytes are taken in at the board's line speed (10 bits a byte), as a serial line delivers
    them, so a long send from the IDE takes its time. Bytes that arrive while the port is set to
    another baud rate than the board's are noise to the board and are dropped.

PROTOCOL (bytes from the IDE -> what the board sends back)
    printable byte   inserted at the cursor of the command line and echoed; in the middle of the
                     line the rest of the line is echoed again and the cursor moved back (ESC [ D)
    TAB              inserted as a space
    BS  0x08         deletes the character before the cursor: BS, the rest, ESC [ K, ESC [ D...
    DEL 0x7F         deletes the character under the cursor: the rest, ESC [ K, ESC [ D...
    ESC [ C, ESC [ D cursor right / left (echoed while the cursor can move)
    ESC [ E, Ctrl-E  cursor to the end of the line; ESC [ ; 1 H, Ctrl-A to its start
    CR  0x0D         CR LF, then the line is run as a command (below), then the prompt "> "
    LF  0x0A         ignored (a CR LF pair ends one line)
    Ctrl-C 0x03      break: a running program stops with "Break"; at the prompt the line is
                     dropped with "^C"; then CR LF and the prompt
    anything else    BEL 0x07 (refused)

    Commands (the first word, any case; the IDE's VenomRunCommand, VenomResetCommand and
    VenomRxDisableString):
    Run              runs the loaded program ("Running"; Ctrl-C breaks it), or answers
                     "No program loaded"
    Reset [n]        resets the board: n = VM2ResetType, 0 clears program memory, 1 keeps it,
                     2 keeps it and stays at the prompt (no n: 1). Sends CR LF, the banner
                     "<board> ready (<n>)", the signal line ESC "<#Reset <n>" LF (ResetVM2 waits
                     for a '#' signal) and the prompt
    RxDisable        stops passing serial input to programs until the next Run or Reset
    Print item;...   prints string literals "text", whole numbers and Chr(n) codes joined by ';',
                     then CR LF (none after a trailing ';'). Programs on the board print this way, which
                     is how board signals reach the IDE: ESC '<' then text up to LF, the first
                     character naming it - '#' a general answer, 'V' "V<file>,<line>" where a
                     single-stepped program stands, 'S' a size for the visual designer - e.g.
                     Print Chr(27);"<Vmain.vnm,12";Chr(10)
    anything else    "Unknown command: <word>"

EXTENDING
    Commands live in Board.commands (first word -> method taking the rest of the line). Bytes go
    to self.receiver, the line editor by default; a command that takes data in another form
    (program packets: PROGRAM "path" startLine $checksum  $flags CR text CR PROGRAM END CR;
    flashing records; stack dumps) sets self.receiver to its own collector and sets it back to
    self.edit when done. A loaded program goes into self.program (file name -> text).
"""
import argparse
import os
import select
import signal
import stat
import sys
import termios
import time
import tty

ESC = "\x1b"
PROMPT = "> "


class Board:
    def __init__(self, master, slave, name, speed, record, lifeline, stop):
        self.master = master
        self.slave = slave
        self.name = name
        self.speed = speed
        self.record = record
        self.lifeline = lifeline
        self.stop = stop
        self.line = []
        self.pos = 0
        self.escape = None
        self.program = {}
        self.running = False
        self.rx_enabled = True
        self.receiver = self.edit
        self.commands = {"run": self.run, "reset": self.reset, "rxdisable": self.rx_disable,
                         "print": self.print_items}

    def send(self, text):
        data = text.encode("latin-1")
        while data:
            # Waits for room in the pty; the IDE may read slowly, or have gone for good.
            readable, writable, _ = select.select(self.lifeline, [self.master], [])
            self.check_lifeline(readable)
            if writable:
                try:
                    data = data[os.write(self.master, data):]
                except BlockingIOError:
                    pass

    def check_lifeline(self, readable):
        if readable and not os.read(self.lifeline[0], 4096):
            self.stop()

    def received(self, data):
        if self.record:
            self.record.write(data)
            self.record.flush()
        if termios.tcgetattr(self.slave)[5] != self.speed:
            return
        for byte in data:
            self.receiver(chr(byte))

    # ----- line editor

    def edit(self, ch):
        if self.escape is not None:
            self.escape_sequence(ch)
        elif ch == ESC:
            self.escape = ""
        elif ch == "\x03":
            self.brk()
        elif ch == "\r":
            self.send("\r\n")
            text = "".join(self.line)
            self.line, self.pos = [], 0
            self.execute(text)
        elif ch == "\n":
            pass
        elif ch == "\x08":
            self.backspace()
        elif ch == "\x7f":
            self.delete()
        elif ch == "\x01":
            self.move(-self.pos)
        elif ch == "\x05":
            self.move(len(self.line) - self.pos)
        elif ch == "\t" or " " <= ch < "\x7f" or ch >= "\xa0":
            self.insert(" " if ch == "\t" else ch)
        else:
            self.send("\x07")

    def escape_sequence(self, ch):
        self.escape += ch
        if self.escape == "[" or (self.escape[0] == "[" and (ch.isdigit() or ch == ";")):
            return
        sequence, self.escape = self.escape, None
        if sequence == "[C":
            self.move(1)
        elif sequence == "[D":
            self.move(-1)
        elif sequence == "[E":
            self.move(len(self.line) - self.pos)
        elif sequence == "[;1H":
            self.move(-self.pos)
        else:
            self.send("\x07")

    def move(self, columns):
        columns = max(-self.pos, min(columns, len(self.line) - self.pos))
        self.pos += columns
        self.send((ESC + ("[C" if columns > 0 else "[D")) * abs(columns))

    def insert(self, ch):
        self.line.insert(self.pos, ch)
        self.pos += 1
        rest = "".join(self.line[self.pos:])
        self.send(ch + rest + (ESC + "[D") * len(rest))

    def backspace(self):
        if self.pos == 0:
            self.send("\x07")
            return
        self.pos -= 1
        del self.line[self.pos]
        rest = "".join(self.line[self.pos:])
        self.send("\x08" + rest + ESC + "[K" + (ESC + "[D") * len(rest))

    def delete(self):
        if self.pos == len(self.line):
            self.send("\x07")
            return
        del self.line[self.pos]
        rest = "".join(self.line[self.pos:])
        self.send(rest + ESC + "[K" + (ESC + "[D") * len(rest))

    def brk(self):
        self.send("\r\nBreak\r\n" if self.running else "^C\r\n")
        self.running = False
        self.line, self.pos = [], 0
        self.send(PROMPT)

    # ----- commands

    def execute(self, text):
        word, _, rest = text.strip().partition(" ")
        if word:
            command = self.commands.get(word.lower())
            if command is None:
                self.send("Unknown command: " + word + "\r\n")
            elif command(rest.strip()) is False:
                return
        self.send(PROMPT)

    def run(self, rest):
        if not self.program:
            self.send("No program loaded\r\n")
            return True
        self.rx_enabled = True
        self.running = True
        self.send("Running\r\n")
        return False

    def reset(self, rest):
        kind = int(rest) if rest.isdigit() else 1
        if kind == 0:
            self.program = {}
        self.running = False
        self.rx_enabled = True
        self.send("\r\n" + self.name + " ready (" + str(kind) + ")\r\n")
        self.send(ESC + "<#Reset " + str(kind) + "\n")

    def rx_disable(self, rest):
        self.rx_enabled = False

    def print_items(self, rest):
        out, item, quoted = [], "", False
        for ch in rest + ";":
            if ch == '"':
                quoted = not quoted
                item += ch
            elif ch == ";" and not quoted:
                item = item.strip()
                if item.startswith('"') and item.endswith('"') and len(item) > 1:
                    out.append(item[1:-1])
                elif item.lstrip("-").isdigit():
                    out.append(str(int(item)))
                elif item.lower().startswith("chr(") and item.endswith(")") and item[4:-1].strip().isdigit():
                    out.append(chr(int(item[4:-1]) & 0xFF))
                elif item:
                    self.send("Syntax error: " + item + "\r\n")
                    return
                item = ""
            else:
                item += ch
        self.send("".join(out) + ("" if rest.rstrip().endswith(";") else "\r\n"))


def main():
    parser = argparse.ArgumentParser(description="Stand-in for the VM2/VM1 board on a pseudo-terminal.")
    parser.add_argument("link")
    parser.add_argument("--vm1", action="store_true")
    parser.add_argument("--record")
    args = parser.parse_args()

    master, slave = os.openpty()
    tty.setraw(slave)
    speed = termios.B38400 if args.vm1 else termios.B115200
    attributes = termios.tcgetattr(slave)
    attributes[4] = attributes[5] = speed
    termios.tcsetattr(slave, termios.TCSANOW, attributes)
    if os.path.lexists(args.link):
        os.remove(args.link)
    os.symlink(os.ttyname(slave), args.link)

    def stop(*_):
        if os.path.islink(args.link) and os.readlink(args.link) == os.ttyname(slave):
            os.remove(args.link)
        sys.exit(0)

    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    record = open(args.record, "ab") if args.record else None
    lifeline = [0] if stat.S_ISFIFO(os.fstat(0).st_mode) else []
    board = Board(master, slave, "VM1" if args.vm1 else "VM2", speed, record, lifeline, stop)
    os.set_blocking(master, False)
    print("board: " + args.link + " -> " + os.ttyname(slave), flush=True)
    while True:
        ready, _, _ = select.select([master] + lifeline, [], [])
        board.check_lifeline([fd for fd in ready if fd != master])
        if master in ready:
            data = os.read(master, 256)
            board.received(data)
            time.sleep(len(data) * 10 / (38400 if args.vm1 else 115200))


if __name__ == "__main__":
    main()
