/*
 * Stand-in for the modem control lines of a real serial port, for a pseudo-terminal.
 *
 * Mono's SerialPort.Open sets DTR and RTS, and CtsHolding reads CTS, through the modem-line
 * ioctls TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC. A pty has no modem lines and refuses them
 * ("Inappropriate ioctl for device"), so the IDE cannot open the board stand-in
 * (stubs/board/board.py). Preloaded (LD_PRELOAD) into Mono, this library passes every ioctl
 * through untouched and answers only those four, and only when the device refuses them with
 * ENOTTY: DTR and RTS are kept as set, and CTS, DSR and CD read as asserted - a board that is
 * powered and connected.
 *
 * One control, for trying the RTS/CTS handshake with CTS low (TerminalForm.CanTransmit): while
 * the environment variable PTYMODEM_CTS is "0", CTS reads as not asserted. It is read at each
 * call, so a process may change it while it runs.
 *
 * Build: gcc -shared -fPIC -o ptymodem.so ptymodem.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>

static int lines = TIOCM_DTR | TIOCM_RTS;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    va_start(args, request);
    void *argument = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");

    int result = real_ioctl(fd, request, argument);
    if (result != -1 || errno != ENOTTY)
        return result;
    const char *cts;
    switch (request)
    {
        case TIOCMGET:
            cts = getenv("PTYMODEM_CTS");
            *(int *)argument = lines | TIOCM_DSR | TIOCM_CD | (cts && strcmp(cts, "0") == 0 ? 0 : TIOCM_CTS);
            return 0;
        case TIOCMSET:
            lines = *(int *)argument & (TIOCM_DTR | TIOCM_RTS);
            return 0;
        case TIOCMBIS:
            lines |= *(int *)argument & (TIOCM_DTR | TIOCM_RTS);
            return 0;
        case TIOCMBIC:
            lines &= ~*(int *)argument;
            return 0;
    }
    return result;
}
