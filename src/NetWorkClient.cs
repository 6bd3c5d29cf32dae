/*
 * The game's TCP link to the server. InitNetWork connects synchronously (with a short timeout)
 * and starts a background thread that reads UMessage frames and queues them to CMsgDispatcher;
 * the handlers then run on the main thread. When the server closes the link or it fails, the link
 * is dropped and IsSocketConnected turns false. Reconnect connects again to the last address.
 * SendMsg on a dropped link logs and drops the message.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using USocket.Messages;
using UnityEngine;

public class NetWorkClient
{
    /// <summary>
    /// How long InitNetWork waits for the connection, in milliseconds.
    /// </summary>
    private const int ConnectTimeout = 3000;

    private static readonly NetWorkClient Client = new NetWorkClient();

    private readonly object StateLock = new object();
    private readonly object SendLock = new object();

    private TcpClient CurSocket;
    private NetworkStream CurStream;
    private bool bConnected;

    private string strLastIp = string.Empty;
    private int nLastPort;

    private NetWorkClient()
    {
    }

    public static NetWorkClient GetInstance()
    {
        return Client;
    }

    public bool IsSocketConnected
    {
        get
        {
            lock (StateLock)
            {
                return bConnected;
            }
        }
    }

    /// <summary>
    /// Closes any current link and connects to ip:port. Returns false if that fails.
    /// </summary>
    public bool InitNetWork(string ip, int port)
    {
        CloseNetwork();
        strLastIp = ip;
        nLastPort = port;

        TcpClient socket = new TcpClient();
        try
        {
            if (!socket.ConnectAsync(ip, port).Wait(ConnectTimeout))
            {
                socket.Close();
                Debug.Log("NetWorkClient: connect to " + ip + ":" + port + " timed out");
                return false;
            }
            socket.NoDelay = true;
        }
        catch (Exception e)
        {
            socket.Close();
            Debug.Log("NetWorkClient: can not connect to " + ip + ":" + port + ": " + e.GetBaseException().Message);
            return false;
        }

        NetworkStream stream = socket.GetStream();
        lock (StateLock)
        {
            CurSocket = socket;
            CurStream = stream;
            bConnected = true;
        }

        Thread receiveThread = new Thread(delegate () { ReceiveLoop(socket, stream); });
        receiveThread.IsBackground = true;
        receiveThread.Name = "NetWorkClient receive";
        receiveThread.Start();
        return true;
    }

    /// <summary>
    /// Connects again to the address of the last InitNetWork.
    /// </summary>
    public bool Reconnect()
    {
        if (string.IsNullOrEmpty(strLastIp))
        {
            return false;
        }
        return InitNetWork(strLastIp, nLastPort);
    }

    public void SendMsg(UMessage msg)
    {
        NetworkStream stream;
        lock (StateLock)
        {
            stream = bConnected ? CurStream : null;
        }
        if (stream == null)
        {
            Debug.Log("NetWorkClient: not connected, message " + msg.MsgType + " dropped");
            return;
        }

        try
        {
            lock (SendLock)
            {
                msg.WriteFrame(stream);
            }
        }
        catch (Exception e)
        {
            Debug.Log("NetWorkClient: send of message " + msg.MsgType + " failed: " + e.Message);
            DropLink(stream);
        }
    }

    public void CloseNetwork()
    {
        DropLink(CurStream);
    }

    /// <summary>
    /// Receive thread: queues each frame until the link ends, then drops the link if it is still
    /// the current one. Messages read after the link was replaced or closed are discarded.
    /// </summary>
    private void ReceiveLoop(TcpClient socket, NetworkStream stream)
    {
        try
        {
            while (true)
            {
                UMessage msg = UMessage.ReadFrame(stream);
                if (msg == null)
                {
                    break;
                }
                lock (StateLock)
                {
                    if (CurStream != stream)
                    {
                        break;
                    }
                    CMsgDispatcher.GetInstance().PushMessage(msg);
                }
            }
        }
        catch (Exception)
        {
            // The link failed or was closed; it is dropped below.
        }
        DropLink(stream);
    }

    private void DropLink(NetworkStream stream)
    {
        TcpClient socket = null;
        lock (StateLock)
        {
            if (CurStream == stream)
            {
                socket = CurSocket;
                CurSocket = null;
                CurStream = null;
                bConnected = false;
            }
        }
        if (socket != null)
        {
            socket.Close();
        }
    }
}
