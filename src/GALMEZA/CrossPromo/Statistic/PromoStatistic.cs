/*
 * Reports banner shows and clicks to a statistics server over a single TCP socket. The constructor
 * parses the IPv4 address and starts an asynchronous connect. Send then builds a
 * CrossPromoRequestStruct and writes it with BeginSend, using command byte 1 for a show and 2 for
 * a click. The socket is closed by CloseConnetion or by the finalizer.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace GALMEZA.CrossPromo.Statistic
{
    public class PromoStatistic
    {
        private Socket _socket;
        private IPEndPoint _serverEndPoint;

        /// <summary>
        /// Checks only the device's reported reachability, not whether the server answers.
        /// </summary>
        bool HasInternetConnection{ get { return Application.internetReachability != NetworkReachability.NotReachable; } }

        public PromoStatistic(string IPAdress, int port)
        {
            CreateConnection(IPAdress,port);
            Connect(IPAdress, port);
        }

        public void Connect(string IPAdress, int port)
        {
            // Returns immediately; connect failures are only logged, leaving the socket
            // unconnected.
            _socket.BeginConnect(_serverEndPoint, new System.AsyncCallback((IAsyncResult a) =>
            {
                try
                {
                    _socket.EndConnect(a);
                }
                catch (Exception e)
                {
                    Debug.Log("<color=#800000ff>Connection fail : </color> " + e.Message);
                }
            }), null);
        }

        public void CreateConnection(string IPAdress, int port)
        { 
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // IPAddress.Parse throws FormatException for a host name or malformed text, so the
            // address must be a numeric IPv4 address.
            _serverEndPoint = new IPEndPoint(IPAddress.Parse(IPAdress), port);
        }

        public void CloseConnetion()
        {
                if (_socket != null)
                {
                    try
                    {
                        // Shutdown throws if the socket never connected; that is logged, and Close
                        // still runs.
                        _socket.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                    _socket.Close();
                    _socket = null;
                }
        }

        ~PromoStatistic()
        {
            CloseConnetion();
        }    

        public void Send(int versionNum, int applicationID, string bannerID, byte cmdType)
        {
            Debug.Log("Try send for " +bannerID + " " + cmdType );

            // Requests made before the connect completes, or after it failed, are dropped with a
            // log message rather than queued.
            if (!_socket.Connected)
            {
                Debug.Log("Failed to send for " + bannerID + " " + cmdType);
                return;
            }

            CrossPromoRequestStruct request = new CrossPromoRequestStruct
            {
                VersionNum = versionNum,
                CmdType = cmdType,
                ApplicationID = applicationID,
                BannerID = bannerID,
            };
            SendData(request.CreateData());
            
        }

        private void SendData(byte[] bytes)
        {
            if (HasInternetConnection)
            {
                try
                {                    
                    // The completion callback only logs. Exceptions raised while starting the send
                    // are caught and logged.
                    _socket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, new System.AsyncCallback((IAsyncResult a) => { Debug.Log("<color=#800000ff>Send is </color> " + a.IsCompleted); }), null);
                }
                catch(Exception e)
                {
                    Debug.Log("<color=#800000ff>Sending fail : </color> "  + e.Message);
                }
            }
        }

        public void SendShow(int versionNum, int applicationID, string bannerID)
        {
            Send(versionNum, applicationID, bannerID, 1);
        }
        public void SendClick(int versionNum, int applicationID, string bannerID)
        {
            Send(versionNum, applicationID, bannerID, 2);
        }
    }
}
