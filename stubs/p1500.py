#!/usr/bin/env python3
# Stand-in for a P1500 unit (no unit can be had here): answers, on stdin/stdout, the four
# commands that uart (src/Config/uart.cs) sends. Memory: flash banks A-D at 0x0000-0x0FFF
# (FF at the start) and the test registers at 0x1000-0x102F (00 at the start).
# A byte write of EA, EB, EC or ED to 0x1000 erases bank A, B, C or D.
# Usage: p1500.py [IMAGE]   IMAGE: lines of "address,value" in hex, loaded at the start.
import sys

memory = bytearray(b"\xff" * 0x1000 + b"\x00" * 0x30)
if len(sys.argv) > 1 and sys.argv[1]:
    with open(sys.argv[1]) as image:
        for line in image:
            if line.strip():
                address, value = line.split(",")
                memory[int(address, 16)] = int(value, 16)


def checksum(chars):
    return b"%02X" % (~sum(chars) & 0xFF)


def answer(frame):
    command, address, data = frame[1:3], int(frame[3:7], 16), frame[7:-3]
    if frame[-3:-1] != checksum(frame[1:-3]):
        return None
    length = {b"11": 1, b"12": 1, b"13": 16, b"14": 16}.get(command)
    if length is None or address + length > len(memory):
        return None
    if command in (b"11", b"13"):
        memory[address:address + length] = bytes.fromhex(data.decode())
        if command == b"11" and address == 0x1000 and 0xEA <= memory[address] <= 0xED:
            bank = (memory[address] - 0xEA) * 0x400
            memory[bank:bank + 0x400] = b"\xff" * 0x400
        return b"\x06"
    chars = command + memory[address:address + length].hex().upper().encode()
    return b"\x01" + chars + checksum(chars) + b"\x0d"


frame = b""
while True:
    byte = sys.stdin.buffer.read(1)
    if not byte:
        break
    if byte == b"\x01":
        frame = b""
    frame += byte
    if byte == b"\x0d" and frame[:1] == b"\x01":
        reply = answer(frame)
        if reply:
            sys.stdout.buffer.write(reply)
            sys.stdout.buffer.flush()
        frame = b""
