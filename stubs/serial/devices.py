#!/usr/bin/env python3
"""Stand-in for the serial devices: an Arduino trigger and an AT modem, each on a pseudo-terminal.

Usage: devices.py ARDUINO_LINK MODEM_LINK
Each link is made to point at its device's pseudo-terminal; give the links as the ports of the
protocols (port=ARDUINO_LINK, port=MODEM_LINK). Every line read on standard input makes the Arduino
send the byte 1; the modem prints each AT command it receives. Mono's SerialPort needs
libptyioctl.so (ptyioctl.c) preloaded to open a pseudo-terminal.
"""
import os, pty, sys, threading, tty


def device(link):
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    # The slave stays open here so the terminal keeps its data while the program reopens it.
    return master, slave


def modem(master):
    line = b""
    while True:
        data = os.read(master, 256)
        for byte in data:
            if byte in b"\r\n":
                if line.strip():
                    print("modem: " + line.decode(errors="replace").strip(), flush=True)
                line = b""
            else:
                line += bytes([byte])


def main():
    arduino, _ = device(sys.argv[1])
    modem_master, _ = device(sys.argv[2])
    threading.Thread(target=modem, args=(modem_master,), daemon=True).start()
    print("arduino on %s, modem on %s; press Enter to fire the trigger" % (sys.argv[1], sys.argv[2]), flush=True)
    for _ in sys.stdin:
        os.write(arduino, b"\x01")
        print("arduino: sent 1", flush=True)


if __name__ == "__main__":
    main()
