using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// Client side of the connection to the remote simulation driver: one TCP socket to host:port,
/// read without blocking the physics step.
/// </summary>
public class TCPConnection : MonoBehaviour
{
    public string conHost = "localhost";
    public int conPort = 50000;

    public bool socketReady = false;

    TcpClient mySocket;
    NetworkStream theStream;
    StreamWriter theWriter;

    /// <summary>
    /// Connects to the driver; socketReady tells whether it worked.
    /// </summary>
    public void setupSocket()
    {
        try
        {
            mySocket = new TcpClient(conHost, conPort);
            theStream = mySocket.GetStream();
            theWriter = new StreamWriter(theStream);
            socketReady = true;
        }
        catch (Exception e)
        {
            Debug.Log("Socket error: " + e.Message);
        }
    }

    public void writeSocket(string theLine)
    {
        if (!socketReady)
            return;
        theWriter.Write(theLine);
        theWriter.Flush();
    }

    /// <summary>
    /// Returns what has arrived since the last call, or "" when nothing has.
    /// </summary>
    public string readSocket()
    {
        if (!socketReady || !theStream.DataAvailable)
            return "";
        byte[] buffer = new byte[mySocket.Available];
        int count = theStream.Read(buffer, 0, buffer.Length);
        return Encoding.UTF8.GetString(buffer, 0, count);
    }

    public void closeSocket()
    {
        if (!socketReady)
            return;
        theWriter.Close();
        mySocket.Close();
        socketReady = false;
    }
}
