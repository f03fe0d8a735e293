/*
 * Holds a single TCP connection and its stream through a lazily created singleton. ConnectTo
 * closes any earlier connection and then opens a new one; it logs and returns false on a null host
 * or socket error, while other exceptions propagate to the caller.
 */
using UnityEngine;
using System;
using System.Net.Sockets;

public class SocketConnector {
    private static SocketConnector _socketConnector; 
    private TcpClient tcpclnt; 
    private NetworkStream stm;
    
    public static SocketConnector Instance {
        get { return _socketConnector ?? (_socketConnector = new SocketConnector());  }
    }

    public string Server { get; private set; }
    public int Port { get; private set; }

    public bool ConnectTo(string server, int port) {
        CloseConnection();
        // Server and Port are stored before connecting, so they keep the requested values even
        // when the attempt fails.
        Server = server;
        Port = port;

        try {
  
            tcpclnt = new TcpClient(Server, port); 
            // Network stream used for transferring data 
            stm = tcpclnt.GetStream();
        }
        catch (ArgumentNullException e) {
            Debug.LogError(string.Format("ArgumentNullException: {0}", e));
            return false;
        }
        catch (SocketException e) {
            Debug.LogError(string.Format("SocketException: {0}", e));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Safe to call with nothing open; both fields are nulled so the next ConnectTo starts clean.
    /// </summary>
    public void CloseConnection() {
        if (tcpclnt != null) {
            tcpclnt.Close();
        } 
        if (stm != null) {
            stm.Close();
        }

        tcpclnt = null;
        stm = null;
    }
}
