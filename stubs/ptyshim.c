/* Stand-in part (no serial device here): an LD_PRELOAD library that lets Mono's SerialPort open a
   pty. Mono sets the RTS/DTR lines by ioctl, which a pty refuses with ENOTTY; this answers the four
   modem-line ioctls with success when that happens and passes every other call through. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int r = real(fd, request, arg);
    if (r < 0 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET ||
                                     request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return r;
}
