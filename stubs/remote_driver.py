#!/usr/bin/env python3
"""Stand-in for the remote driver of the simulation, outside code that can't be had here.

It listens on this machine, sends the lines of a parameter file to the simulation one at a
time (17 comma fields each, in Simulator_Client's order), waits for "done" after each run and
reports what SimData/simData.csv then holds.

    python3 stubs/remote_driver.py [parameter file] [port] [data folder]
"""
import socket
import sys

params = sys.argv[1] if len(sys.argv) > 1 else "Assets/remote_parameters.csv"
port = int(sys.argv[2]) if len(sys.argv) > 2 else 50000
data = sys.argv[3] if len(sys.argv) > 3 else "Assets"

with open(params) as f:
    lines = [line.strip() for line in f if line.strip()]

with socket.create_server(("127.0.0.1", port)) as server:
    print(f"driver: listening on 127.0.0.1:{port}", flush=True)
    connection, _ = server.accept()
    with connection:
        for line in lines:
            connection.sendall((line + "\n").encode())
            received = b""
            while b"done" not in received:
                chunk = connection.recv(64)
                if not chunk:
                    sys.exit("driver: the simulation closed the connection")
                received += chunk
            with open(f"{data}/SimData/simData.csv") as f:
                rows = f.read().splitlines()
            last = dict(zip(rows[0].split(","), rows[-1].split(",")))
            print(f"driver: run {line.split(',')[0]} done at {last['trialtime']} s of game time: {len(rows) - 1} rows,"
                  f" target at ({last['Targetxpos']}, {last['Targetzpos']}), contained {last['targetcontained']}", flush=True)
