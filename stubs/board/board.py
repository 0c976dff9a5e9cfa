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
    Ctrl-C 0x03      break: a running program stops with "Break" and a stack dump (below); at
                     the prompt the line is dropped with "^C"; then CR LF and the prompt
    anything else    BEL 0x07 (refused)

    Commands (the first word, any case; the IDE's VenomRunCommand, VenomResetCommand and
    VenomRxDisableString):
    Run              runs the loaded program ("Running"; Ctrl-C breaks it), or answers
                     "No program loaded". It starts at the procedure main, or at the last one
                     loaded when there is no main
    Reset [n]        resets the board: n = VM2ResetType, 0 clears program memory, 1 keeps it,
                     2 keeps it and stays at the prompt (no n: 1). Sends CR LF, the banner
                     "<board> ready (<n>)", the signal line ESC "<#Reset <n>" LF (ResetVM2 waits
                     for a '#' signal) and the prompt
    RxDisable        stops passing serial input to programs until the next Run or Reset
    Print item;...   prints string literals "text", whole numbers, Chr(n) codes and the size of the
                     board's display, Display.Width and Display.Height (320 x 240 pixels), joined by ';',
                     then CR LF (none after a trailing ';'). Programs on the board print this way, which
                     is how board signals reach the IDE: ESC '<' then text up to LF, the first
                     character naming it - '#' a general answer, 'V' "V<file>,<line>" where a
                     single-stepped program stands, 'S' a size for the visual designer - e.g.
                     Print Chr(27);"<Vmain.vnm,12";Chr(10). The designer's helper program
                     (data/DesignerHelper.vnm) sends Print Chr(27);"<S";Display.Width;",";Display.Height;Chr(10);
    PROGRAM "path" start $sum  $flags
                     a program packet (the IDE's VenomProgramPacket): after this header line comes
                     the text without echo, up to and including CR "PROGRAM END" CR. path is the
                     file's name in the project, backslashes doubled; start the line (from 0) of
                     the text's first line in its file; sum the plain byte sum, in hex, of what
                     follows the header's CR, "PROGRAM END" CR included; flags the IDE's DLflags in
                     hex, after two spaces: 0x01 DontReport, 0x02 DeleteOld, 0x04 NoEcho, 0x08
                     AnalyseCode, 0x10 ShowWarnings, 0x20 HandshakeHW, 0x40 HandshakeSW, 0x80
                     LastFile, 0x100 FirstFile. A wrong sum gets "Checksum error in <path>: $<sum
                     received> expected $<sum>" and nothing is loaded. Otherwise, in text order:
                     unless NoEcho, "  To <name>" for each procedure; each line outside procedures
                     and classes ("unenclosed code", run during download) whose first word is one of
                     these commands (PROGRAM and Flash aside) is run - so a helper program answers
                     with Print; then
                     "Loaded <path> lines <first>-<last> ($<sum>, flags $<flags>)", lines counted
                     from 1, and with LastFile the prompt. The report is made whatever DontReport
                     says, so that what was loaded can be seen. With DeleteOld the file's earlier
                     text goes; without it the lines replace the same lines of the earlier text.
    Flash [auto]     flashing, as the flasher (stubs/flasher/vflash.cmd, which checks the records
                     first) sends it: takes Motorola S-records, one a line ending in CR, without
                     echo, up to an S7, S8 or S9 record, and keeps them in self.flash. Without
                     "auto" the flash is erased first, with it only what the records overwrite.
                     Answers "Flashed <n> records" (erased first: ", flash erased") and the prompt.
    ; text           a comment line: ignored
    anything else    "Unknown command: <word>"

    STACK DUMP, after "Break" of a running program, innermost call first:
        Stack dump:
          at <procedure> (<file>, line <n>)
          ...
        End of stack dump
    file is the path as the packet named it, line counted from 1 as the IDE's editor counts, in
    the same "(file, line N)" form as the board's error lines. The calls are found in the loaded
    text: from the entry procedure (Run, above) the first line of its body naming another loaded
    procedure not yet in the chain is the call, and so on; the innermost procedure stands at its
    first body line (its "To" line when it has none). A procedure runs from "To <name>" to the
    "End" line indented as far as it; a class likewise from "Class".

EXTENDING
    Commands live in Board.commands (first word -> method taking the rest of the line). Bytes go
    to self.receiver, the line editor by default; a command that takes data in another form
    (program packets: PROGRAM "path" startLine $checksum  $flags CR text CR PROGRAM END CR;
    flashing records) sets self.receiver to its own collector and sets it back to self.edit when
    done. A loaded program goes into self.program (path -> {line number from 1: text}), in load
    order; unenclosed code of a packet runs through self.run_command as the command line would.
"""
import argparse
import os
import re
import select
import signal
import stat
import sys
import termios
import time
import tty

ESC = "\x1b"
DISPLAY = {"display.width": 320, "display.height": 240}
PROMPT = "> "
PROGRAM_END = "\rPROGRAM END\r"
DELETE_OLD, NO_ECHO, LAST_FILE = 0x02, 0x04, 0x80
BLOCK = re.compile(r"(\s*)(To|Class)\s+(\w+)", re.I)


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
        self.flash = []
        self.running = False
        self.rx_enabled = True
        self.receiver = self.edit
        self.commands = {"run": self.run, "reset": self.reset, "rxdisable": self.rx_disable,
                         "print": self.print_items, "program": self.program_packet, "flash": self.flash_records}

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
        self.send("\r\nBreak\r\n" + self.stack_dump() if self.running else "^C\r\n")
        self.running = False
        self.line, self.pos = [], 0
        self.send(PROMPT)

    # ----- commands

    def execute(self, text):
        if self.run_command(text) is not False:
            self.send(PROMPT)

    def run_command(self, text):
        """Runs a command line; False when the command sends its prompt itself, later."""
        word, _, rest = text.strip().partition(" ")
        if not word or word.startswith(";"):
            return True
        command = self.commands.get(word.lower())
        if command is None:
            self.send("Unknown command: " + word + "\r\n")
            return True
        return command(rest.strip())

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
                elif item.lower() in DISPLAY:
                    out.append(str(DISPLAY[item.lower()]))
                elif item:
                    self.send("Syntax error: " + item + "\r\n")
                    return
                item = ""
            else:
                item += ch
        self.send("".join(out) + ("" if rest.rstrip().endswith(";") else "\r\n"))

    # ----- program packets

    def program_packet(self, rest):
        match = re.fullmatch(r'"((?:[^"\\]|\\.)*)"\s+(\d+)\s+\$([0-9A-Fa-f]+)\s+\$([0-9A-Fa-f]+)', rest)
        if match is None:
            self.send("Bad program header: " + rest + "\r\n")
            return True
        header = (re.sub(r"\\(.)", r"\1", match.group(1)), int(match.group(2)), int(match.group(3), 16), int(match.group(4), 16))
        received = []

        def collect(ch):
            received.append(ch)
            if ch == "\r" and "".join(received[-len(PROGRAM_END):]) == PROGRAM_END:
                self.receiver = self.edit
                self.load("".join(received), *header)

        self.receiver = collect
        return False

    def load(self, received, path, start, checksum, flags):
        total = sum(received.encode("latin-1"))
        if total != checksum:
            self.send("Checksum error in %s: $%X expected $%X\r\n" % (path, total, checksum))
        else:
            text = received[:-len(PROGRAM_END)]
            lines = re.split(r"\r\n?|\n", text) if text else []
            if lines and lines[-1] == "":
                lines.pop()     # the end of the last line
            numbered = [(start + 1 + i, line) for i, line in enumerate(lines)]
            if flags & DELETE_OLD or path not in self.program:
                self.program.pop(path, None)
                self.program[path] = {}
            self.program[path].update(numbered)
            procedures, outside = self.blocks(numbered)
            echoes = [] if flags & NO_ECHO else [(to, "  To " + name + "\r\n", None) for name, to, _ in procedures]
            for _, echo, line in sorted(echoes + [(number, None, line) for number, line in outside], key=lambda step: step[0]):
                if echo:
                    self.send(echo)
                elif line.split()[0].lower() in self.commands.keys() - {"program", "flash"}:
                    self.run_command(line)
            last = numbered[-1][0] if numbered else start
            self.send("Loaded %s lines %d-%d ($%X, flags $%X)\r\n" % (path, start + 1, last, checksum, flags))
        if flags & LAST_FILE:
            self.send(PROMPT)

    @staticmethod
    def blocks(numbered):
        """The procedures among the numbered lines, as (name, "To" line, body lines), and the
        non-blank lines outside procedures and classes."""
        procedures, outside, open_blocks = [], [], []
        for number, line in numbered:
            words = line.split()
            indent = len(line) - len(line.lstrip())
            match = BLOCK.match(line)
            if open_blocks and words and words[0].lower() == "end" and indent == open_blocks[-1][0]:
                open_blocks.pop()
            elif match:
                body = []
                open_blocks.append((indent, body if match.group(2).lower() == "to" else None))
                if match.group(2).lower() == "to":
                    procedures.append((match.group(3), number, body))
            elif not open_blocks:
                if words:
                    outside.append((number, line))
            elif open_blocks[-1][1] is not None:
                open_blocks[-1][1].append((number, line))
        return procedures, outside

    def stack_dump(self):
        procedures = {}
        for path, lines in self.program.items():
            for name, to, body in self.blocks(sorted(lines.items()))[0]:
                procedures[name.lower()] = (name, path, to, body)
        frames, chain = [], []
        name = "main" if "main" in procedures else next(reversed(list(procedures)), None)
        while name is not None:
            chain.append(name)
            shown, path, to, body = procedures[name]
            called = [(number, word) for number, line in body
                      for word in re.findall(r"\w+", re.sub(r'"[^"]*"|;.*', "", line).lower())
                      if word in procedures and word not in chain]
            line, name = called[0] if called else (body[0][0] if body else to, None)
            frames.insert(0, "  at %s (%s, line %d)\r\n" % (shown, path, line))
        return "Stack dump:\r\n" + "".join(frames) + "End of stack dump\r\n"

    # ----- flashing

    def flash_records(self, rest):
        erase = rest.lower() != "auto"
        if erase:
            self.flash = []
        record, count = [], [0]

        def collect(ch):
            if ch != "\r":
                if ch != "\n":
                    record.append(ch)
                return
            line = "".join(record).strip()
            record.clear()
            if line:
                self.flash.append(line)
                count[0] += 1
            if line[:2] in ("S7", "S8", "S9"):
                self.receiver = self.edit
                self.send("Flashed %d records%s\r\n" % (count[0], ", flash erased" if erase else "") + PROMPT)

        self.receiver = collect
        return False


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
