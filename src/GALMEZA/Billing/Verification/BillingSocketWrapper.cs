/*
 * Runs one TLS request and reply over each TCP connection to the billing server, driven by a Unity
 * Update loop. Connect starts an asynchronous connect, and its callback only sets a flag. The next
 * Update wraps the socket in an SslStream, authenticates with a client certificate loaded from
 * Resources, and raises OnSocketAvailable. The owner then calls Write. The write completion
 * flushes and starts a single read, whose callback copies and decrypts the reply and sets a second
 * flag. The next Update then raises OnDataReceived and closes the socket. The flags carry
 * completion from the asynchronous callbacks, which .NET may run on pool threads, over to the
 * thread that calls Update.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

namespace GALMEZA.Billing.Verification
{
    public class BillingSocketWrapper
    {
        /// <summary>
        /// Raised from Update after each connect attempt completes, including failed ones, so Write
        /// checks IsAuthenticated before it sends anything.
        /// </summary>
        public event Action OnSocketAvailable;
        /// <summary>
        /// Receives the decrypted reply, or null when the read failed or returned no bytes; the
        /// socket is closed right after the handlers return.
        /// </summary>
        public event Action<byte[]> OnDataReceived;
        /// <summary>
        /// Raised at the end of every CloseSocket call, even when the shutdown threw.
        /// </summary>
        public event Action OnSocketRelease;

        private const string RESOURCE_PATH = "Certificates/";
        private const string CERTIFICATE_FILE_NAME = "cert.pfx";
        /// <summary>
        /// Passed with the resource bytes to X509Certificate2 to open the PKCS#12 data in
        /// GetSSLCollection.
        /// </summary>
        private const string CERTIFICATE_PASSWORD = "CERTIFICATE_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Created for each connection in CreateSSL; CloseSocket leaves it in place until the next
        /// handshake replaces it.
        /// </summary>
        private SslStream _sslStream = null;

        private ConnectionInfo _connectionInfo = null;
        private Socket _billingSocket = null;

        /// <summary>
        /// Receives a single BeginRead of up to 1024 bytes; only one read is issued per Write, so
        /// whatever that read returns is the whole reply handed on.
        /// </summary>
        private byte[] _readBuffer = new byte[1024];

        /// <summary>
        /// Written by OnReadComplete and read in Update; it stays null when the read fails or
        /// returns zero bytes.
        /// </summary>
        private byte[] _resultBuffer = null;

        /// <summary>
        /// Set in OnEndConnect whether or not the connect succeeded; Update clears it and runs
        /// CreateSSL, which checks Connected itself.
        /// </summary>
        private bool _isSocketCompleteConnect = false;
        /// <summary>
        /// Set in OnReadComplete's finally block, so even a failed read makes Update raise
        /// OnDataReceived with null and close the socket.
        /// </summary>
        private bool _isReadComplete = false;

        /// <summary>
        /// True from Connect until CloseSocket; BillingVerificator checks it so it won't open a
        /// second connection while one is pending.
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// Must be called every frame by the owner: the TLS handshake, both events and the socket
        /// close all happen here, so nothing moves forward without it.
        /// </summary>
        public void Update()
        {
            if(_isSocketCompleteConnect)
            {
                _isSocketCompleteConnect = false;

                // The handshake runs synchronously here, on the thread that calls Update, and an
                // exception from it isn't caught anywhere in this class.
                CreateSSL(_billingSocket, _connectionInfo);

                if(OnSocketAvailable != null)
                {
                    OnSocketAvailable();
                }
            }

            if(_isReadComplete)
            {
                _isReadComplete = false;

                if (OnDataReceived != null)
                {
                    OnDataReceived(_resultBuffer);
                }

                // Closing here makes each connection carry exactly one request and reply; IsBusy
                // drops to false and OnSocketRelease fires only after the data handlers have run.
                CloseSocket();
            }
        }

        public void Setup(ConnectionInfo info)
        {
            // Only stored; Connect reads it, so a new value takes effect on the next connection.
            _connectionInfo = info;
        }

        /// <summary>
        /// Sends asynchronously, and the write completion starts the read that yields the reply.
        /// Null data or an unauthenticated stream sends nothing, and with no stream yet created the
        /// IsAuthenticated access throws and lands in the logged catch.
        /// </summary>
        public void Write(byte[] data)
        {
            try
            {
                if (_sslStream.IsAuthenticated && data != null)
                {
                    // The stream is passed as the state object so OnWriteComplete ends the write
                    // on that same stream.
                    _sslStream.BeginWrite(data, 0, data.Length, new AsyncCallback(OnWriteComplete), _sslStream);
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("SSL WRITE ERR:" + ex.Message);
            }
        }

        private void ReadDataAsync()
        {
            try
            {
                if (_sslStream.IsAuthenticated)
                {
                    // Cleared before the read starts, so a flag left over from earlier can't make
                    // Update deliver the previous buffer.
                    _isReadComplete = false;
                    // Reads into the shared fixed buffer, and OnReadComplete copies out of it.
                    _sslStream.BeginRead(_readBuffer, 0, _readBuffer.Length, new AsyncCallback(OnReadComplete), _sslStream);
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("ASYNC READ ERR:" + ex.Message);
            }
        }

        /// <summary>
        /// Logs and returns without throwing when a socket is still open or Setup hasn't been
        /// called, so CloseSocket must run between connections.
        /// </summary>
        public void Connect()
        {
            if(_billingSocket != null)
            {
                Debug.LogError("CLOSE OLD SOCKET FIRST!");
                return;
            }

            if(_connectionInfo == null)
            {
                Debug.LogError("Connection info is null, setup it.");
                return;
            }

            try
            {
                // IPv4 TCP only; NoDelay turns off Nagle batching so the small command goes out at
                // once.
                _billingSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                _billingSocket.NoDelay = true;

                // Set before the asynchronous connect so callers see the wrapper as busy while the
                // attempt is pending.
                IsBusy = true;

                _billingSocket.BeginConnect(_connectionInfo.IPAddress, _connectionInfo.Port, new AsyncCallback(OnEndConnect), null);
            }
            catch (Exception ex)
            {
                // Resets the socket and IsBusy so a later Connect isn't refused.
                CloseSocket();
                Debug.LogError("Socket connection error:" + ex.Message);
            }
        }

        private void OnEndConnect(IAsyncResult result)
        {
            // The flag is raised before EndConnect, so Update goes ahead even if EndConnect
            // throws; CreateSSL then finds the socket not Connected and skips the handshake.
            _isSocketCompleteConnect = true;

            try
            {
                _billingSocket.EndConnect(result);
            }
            catch (Exception ex)
            {
                Debug.LogError("Socket connection error:" + ex.Message);
            }
        }

        private void OnReadComplete(IAsyncResult result)
        {
            SslStream sslStream = result.AsyncState as SslStream;

            int readStatus = -1;

            // Cleared first, so a failed or empty read hands null to OnDataReceived rather than
            // the previous reply.
            _resultBuffer = null;

            try
            {
                readStatus = sslStream.EndRead(result);

                // EndRead returns 0 when the peer closed without sending data, which leaves the
                // result null.
                if (readStatus > 0)
                {
                    // The last received byte isn't copied: with 10 bytes read, bytes 0 to 8 (9
                    // bytes) go to the decrypt step.
                    _resultBuffer = new byte[readStatus - 1];

                    Buffer.BlockCopy(_readBuffer, 0, _resultBuffer, 0, readStatus - 1);

                    _resultBuffer = Utils.DecryptCommandBytes(_resultBuffer);
                }

                UnityEngine.Debug.Log("RECEIVED BYTES:" + readStatus);
            }
            catch (Exception ex)
            {
                Debug.LogError("Socket async read err:" + ex.Message);
            }
            finally
            {
                _isReadComplete = true;
            }
        }

        private void OnWriteComplete(IAsyncResult result)
        {
            SslStream sslStream = result.AsyncState as SslStream;
            try
            {
                sslStream.EndWrite(result);
                sslStream.Flush();

                // The reply read starts only after the request is fully written and flushed; if
                // the write fails, no read starts and the socket stays open until its owner closes
                // it.
                ReadDataAsync();
            }
            catch (Exception ex)
            {
                Debug.LogError("Socket write async err:" + ex.Message);
            }
        }

        /// <summary>
        /// With no open socket, Shutdown throws and the error is logged, but the finally block
        /// still clears the socket and IsBusy and raises OnSocketRelease, so every call leaves the
        /// wrapper ready for Connect.
        /// </summary>
        public void CloseSocket()
        {
            try
            {   
                _billingSocket.Shutdown(SocketShutdown.Both);
                _billingSocket.Close();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("SOCKET CLOSE ERR:" + ex.Message);
            }
            finally
            {
                _billingSocket = null;
                UnityEngine.Debug.Log("SOCKET CLOSED");
                IsBusy = false;

                if(OnSocketRelease != null)
                {
                    OnSocketRelease();
                }
            }
        }

        /// <summary>
        /// Skips the handshake when the socket never connected. The SslStream takes ownership of
        /// the NetworkStream (leaveInnerStreamOpen is false), and the collection from
        /// GetSSLCollection is what CertificateSelectionCallback later receives as the local
        /// certificates.
        /// </summary>
        private void CreateSSL(Socket billingSocket, ConnectionInfo connectionInfo)
        {
            if (billingSocket != null && billingSocket.Connected)
            {
                NetworkStream netStream = new NetworkStream(billingSocket);

                _sslStream = new SslStream(netStream, false, new RemoteCertificateValidationCallback(CertificateValidationCallback),new LocalCertificateSelectionCallback(CertificateSelectionCallback));

                X509Certificate2Collection certColllection = GetSSLCollection(RESOURCE_PATH, CERTIFICATE_FILE_NAME);

                if(!_sslStream.IsAuthenticated)
                {
                    // Uses the configured address as the target host for the server-name check,
                    // allows TLS 1.2 only and turns revocation checking on; a null collection,
                    // when the resource is missing, means no client certificate is offered.
                    _sslStream.AuthenticateAsClient(connectionInfo.IPAddress, certColllection, SslProtocols.Tls12, true);
                }
            }
        }

        /// <summary>
        /// Returns null and logs when the resource is missing; otherwise the TextAsset bytes are
        /// opened as password-protected PKCS#12, and a bad password or format throws up through
        /// CreateSSL into Update.
        /// </summary>
        private X509Certificate2Collection GetSSLCollection(string path,string name)
        {
            TextAsset encodedCert = Resources.Load<TextAsset>(path + name);

            if (encodedCert == null)
            {
                Debug.LogErrorFormat("Certificate at Resources/{0} with name {1} not exists!",path,name);
                return null;
            }

            X509Certificate2 cert2 = new X509Certificate2(encodedCert.bytes, CERTIFICATE_PASSWORD);

            X509Certificate2Collection certColllection = new X509Certificate2Collection();

            certColllection.Add(cert2);

            return certColllection;
        }

        /// <summary>
        /// Accepts a server certificate that has no policy errors. When chain errors are reported,
        /// it walks the chain statuses and lets an UntrustedRoot entry pass only if the certificate
        /// is self-issued (subject equals issuer), while any other status except NoError rejects
        /// it. Policy errors without the chain flag, such as a name mismatch alone, reject.
        /// </summary>
        private bool CertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain,SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
            {
                if (chain != null && chain.ChainStatus != null)
                {
                    foreach (X509ChainStatus chainStatus in chain.ChainStatus)
                    {
                        if ((certificate.Subject == certificate.Issuer) && (chainStatus.Status == X509ChainStatusFlags.UntrustedRoot))
                        {
                            continue;
                        }
                        else
                        {
                            if (chainStatus.Status != X509ChainStatusFlags.NoError)
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called by SslStream during the handshake, with the collection built by GetSSLCollection
        /// passed in as localCertificates.
        /// </summary>
        private X509Certificate CertificateSelectionCallback(object sender,string targetHost,X509CertificateCollection localCertificates,X509Certificate remoteCertificate,string[] acceptableIssuers)
        {
            // Check that there is an issuer specified, the client certificate collection is not null, and contains more than zero(0) elements.
            if (acceptableIssuers != null && acceptableIssuers.Length > 0 && localCertificates != null && localCertificates.Count > 0)
            {
                // Enumerate the client certificates.
                foreach (X509Certificate certificate in localCertificates)
                {
                    // Obtain the Certificate Authority (CA) of the X509 certificate.
                    string ca = certificate.Issuer;

                    // Iterate over each string in the acceptable issuer array, and determine
                    // whether a certificate CA matches the specified string.
                    if (Array.IndexOf(acceptableIssuers, ca) != -1)
                    {
                        // Return the first certificate that meets the conditions.
                        return certificate;
                    }
                }
            }
            // Return the first certificate in the client certificate collection. 
            // If the collection is null or empty, return null.
            if (localCertificates != null && localCertificates.Count > 0)
            {
                return localCertificates[0];
            }
            return null;
        }
    }
}
