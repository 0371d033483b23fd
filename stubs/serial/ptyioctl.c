/* Stand-in helper for the serial devices: an LD_PRELOAD library that lets Mono's SerialPort open a
 * pseudo-terminal. Mono sets DTR/RTS with TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC, which a pty refuses;
 * those requests are answered with success (no modem lines set) when the real ioctl fails.
 * Build: gcc -shared -fPIC -o stubs/serial/libptyioctl.so stubs/serial/ptyioctl.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...) = 0;
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, arg);
    if (result == -1 && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
