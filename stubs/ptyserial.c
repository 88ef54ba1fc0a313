/* Preloaded (LD_PRELOAD) into the process that opens the stand-in board's pseudo-terminal as a serial port.
 * A pseudo-terminal has no modem lines: TIOCMGET fails with ENOTTY there, which Mono's SerialPort.Open does not
 * excuse. This reports every modem line low instead; every other ioctl passes through untouched. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    void *argument;
    int result;

    va_start(args, request);
    argument = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, argument);
    if (result == -1 && errno == ENOTTY && request == TIOCMGET)
    {
        *(int *)argument = 0;
        return 0;
    }
    return result;
}
