/*
 * A TCP client that swaps commands with a multiplayer or rating server, picked from the primary
 * and secondary entries on Verify. Each outgoing command is first added to a pending list of
 * CommandProcessor objects. It is then serialized and, when a key is set, AES-encrypted into a
 * Base64 line ending in '\n', and sent asynchronously. ReceiveCallback splits encrypted input on
 * newlines, joins partial lines across reads, decrypts each line and dispatches it by command name
 * to the first matching pending processor, which is then removed. A send that finds the socket
 * down holds its bytes, blocks further sends and reconnects, trying the current server first and
 * then the other one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Networking
{
    public class TcpConnect
    {
        public delegate bool GetCommand(String str);
        private Socket _clientSocket;
        /// <summary>
        /// Both sending and RegisterCommand add to this list, and dispatch removes an entry after
        /// running it. Dispatch runs on the socket's callback thread, so every access is wrapped in
        /// a lock.
        /// </summary>
        private List<CommandProcessor> _commands = new List<CommandProcessor>();

        /// <summary>
        /// These are the UTF-8 bytes of the key string. When the length is zero, the whole class
        /// works in plaintext ASCII mode, both for sending and for receiving.
        /// </summary>
        private byte[] _cryptKey;
        private string _initializationVector;
        private RijndaelManaged _aes;

        private string _ip;
        private int _port;

        /// <summary>
        /// This flag is true while a reconnect is in flight. While it is set, SendCommand returns
        /// without registering or sending anything.
        /// </summary>
        private bool _socketLocked;

        public TcpConnect(string cryptKey="", string initVector="")
        {
            _cryptKey = Encoding.UTF8.GetBytes(cryptKey);
            _initializationVector = initVector;
            CreateAes();
        }

        /// <summary>
        /// Connect must run first, because before that _clientSocket is null.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _clientSocket.Connected;
            }
        }

        /// <summary>
        /// With an empty key nothing is created and _aes stays null. AES-256 needs the key to
        /// encode to exactly 32 UTF-8 bytes and the IV to exactly 16, otherwise setting Key or IV
        /// throws.
        /// </summary>
        private void CreateAes()
        {
            if (_cryptKey.Length > 0)
            {
                _aes = new RijndaelManaged();
                _aes.BlockSize = 128;
                _aes.KeySize = 256;
                _aes.Mode = CipherMode.CBC;
                _aes.Padding = PaddingMode.PKCS7;
                _aes.Key = _cryptKey;
                _aes.IV = Encoding.UTF8.GetBytes(_initializationVector);
            }
        }
        /// <summary>
        /// This makes a blocking connect to the primary entry of the chosen server kind. Only a
        /// SocketException falls back to the secondary entry; other exceptions, such as a malformed
        /// address in IPAddress.Parse, propagate to the caller.
        /// </summary>
        public void Connect(bool isRatingServer=false)
        {
            _socketLocked = false;
            _isRatingServer = isRatingServer;
            _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                Verify verify = Verify.Instance;
                JsonCollection server =(!_isRatingServer)? verify.PrimaryMultiplayerServer: verify.PrimaryRatingServer;
                _ip = server.IPAdress;
                _port = server.Port;

                _clientSocket.Connect(new IPEndPoint(IPAddress.Parse(_ip), _port));
                // This records which entry is in use, so that TryToReconnectToSecondaryServer can
                // switch to the other one.
                _isPrimaryServer = true;
                BeginReceive();
            }
            catch (SocketException ex)
            {

                Debug.Log("###### connect exeption : ip : " + _ip + " port : " + _port + " message : " + ex.Message);
                TryToConnectToSecondaryServer();
            }
        }

        /// <summary>
        /// These timeouts govern only synchronous Send and Receive calls; the asynchronous receive
        /// started here ignores them. The receive buffer size matches the 100000-byte read buffer.
        /// </summary>
        private void BeginReceive()
        {
            if (_clientSocket == null)
                return;
            if (_clientSocket.Connected)
            {
                _clientSocket.SendTimeout = 1000;
                _clientSocket.ReceiveTimeout = 1000;
                _clientSocket.ReceiveBufferSize = _recieveBuffer.Length;
                _clientSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None, ReceiveCallback, _clientSocket);
            }
        }

        /// <summary>
        /// On any failure this logs and returns without starting a receive. The socket is left
        /// unconnected, so the next SendCommand sees Connected as false and goes through
        /// ReconnectSocket.
        /// </summary>
        private void TryToConnectToSecondaryServer()
        {
            try
            {
                Verify verify = Verify.Instance;
                JsonCollection secondaryServer = (!_isRatingServer) ? verify.SecondaryMultiplayerServer : verify.SecondaryRatingServer;
                _ip = secondaryServer.IPAdress;
                _port = secondaryServer.Port;
                _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                _clientSocket.Connect(new IPEndPoint(IPAddress.Parse(_ip), _port));
                _isPrimaryServer = false;
            }
            catch(Exception e)
            {
                Debug.Log(e.Message);
                return;
            }
            BeginReceive();
        }

        /// <summary>
        /// This runs on a thread-pool thread. A length of zero means the peer closed the
        /// connection, and returning early stops the receive loop for good.
        /// </summary>
        private void ReceiveCallback(IAsyncResult iar)
        {
            Socket socket = (Socket)iar.AsyncState;
            if (!socket.Connected)
                return;
            int len = socket.EndReceive(iar);
            if (len <= 0)
                return;
            byte[] received = new byte[len];
            // In encrypted mode, every message is one Base64 line ended by byte 10 ('\n'), and one
            // read may hold several lines or part of one.
            if (_cryptKey.Length > 0)
            {
                Buffer.BlockCopy(_recieveBuffer, 0, received, 0, len);
                int startPos = 0;
                for (int i = 0; i < len; i++)
                {
                    if (received[i] == 10 )
                    {
                        int commandLength = i - startPos;
                        
                        // Example: an earlier read left "ABC" pending (_concatLength 3), and this
                        // read is "DE\nFG". At i=2, "DE" is copied to offset 3, "ABCDE" is
                        // decrypted and dispatched, the pending state resets, and startPos becomes
                        // 3.
                        if (_concatBufferUsed)
                        {
                            Buffer.BlockCopy(received, startPos, _concatBuffer, _concatLength, commandLength);
                            int fullLength = _concatLength + commandLength;
                            byte[] commandBytes = new byte[fullLength];
                            Buffer.BlockCopy(_concatBuffer, 0, commandBytes, 0, fullLength);
                            _concatBufferUsed = false;
                            _concatLength = 0;
                            commandBytes = DecryptCommandBytes(commandBytes);
                            ProcessCommand(commandBytes);
                        }
                        else
                        {
                            byte[] commandBytes = new byte[commandLength];
                            Buffer.BlockCopy(received, startPos, commandBytes, 0, commandLength);
                            commandBytes = DecryptCommandBytes(commandBytes);
                            ProcessCommand(commandBytes);
                        }
                        
                        startPos = i + 1;
                    }
                }
                
                // No newline was found, so the whole read is appended after any pending bytes. For
                // example, 3 pending bytes plus a 4-byte read gives _concatLength 7. A pending
                // line longer than BUFFER_SIZE makes BlockCopy throw.
                if (startPos == 0)
                {
                    Buffer.BlockCopy(received, 0, _concatBuffer, _concatBufferUsed == false ? 0 : _concatLength, len);
                    _concatBufferUsed = true;
                    _concatLength += len;
                }
                else if (startPos < len)
                {
                    // At least one line completed here, so _concatLength was reset to 0 and the
                    // leftover tail starts a new partial line at offset 0. In the earlier example,
                    // "FG" is stored and _concatLength becomes 2.
                    Buffer.BlockCopy(received, startPos, _concatBuffer, 0, len - startPos);
                    _concatBufferUsed = true;
                    _concatLength += len - startPos;
                }
                else
                {
                    // The read ended exactly on a newline, so nothing is left pending.
                    _concatBufferUsed = false;
                }
            }
            else
            {
                // Plaintext mode has no framing: each read is taken as exactly one complete ASCII
                // JSON message.
                Buffer.BlockCopy(_recieveBuffer, 0, received, 0, len);
                ProcessCommands(Encoding.ASCII.GetString(received));    
            }


            // The receive has to be re-armed after every read, or no further data is delivered.
            socket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None, ReceiveCallback, socket);
        }

        private byte GetCommandNum(byte[] data)
        {
            return data[0];
        }

        /// <summary>
        /// The processor is registered before the bytes go out, so that a fast reply can find it.
        /// SendAsync gets fresh args with no completion handler. When the socket is down, the bytes
        /// are held for ConnectCallback to send after it reconnects, and the lock set by
        /// ReconnectSocket stops later calls until then.
        /// </summary>
        public void SendCommand(CommandProcessor command)
        {
            if (!_socketLocked)
            {
                lock (_commands) _commands.Add(command);
                string msg = command.CreateCommand(command);
                byte[] commandBytes = _cryptKey.Length > 0 ? EncryptCommand(msg) : Encoding.ASCII.GetBytes(msg);
                SocketAsyncEventArgs sendEventArgs = new SocketAsyncEventArgs();
                if (_clientSocket.Connected)
                {
                    sendEventArgs.SetBuffer(commandBytes, 0, commandBytes.Length);
                    _clientSocket.SendAsync(sendEventArgs);
                }
                else
                {
                    _unsentCommand = commandBytes;
                    ReconnectSocket();
                }
            }
        }

        /// <summary>
        /// This overload always encrypts, whatever the key length, so it needs a non-empty key;
        /// with an empty one _aes stays null.
        /// </summary>
        public void SendCommand(CommandProcessor command, System.IO.MemoryStream stream)
        {
            if (!_socketLocked)
            {
                lock (_commands) _commands.Add(command);
                byte[] commandBytes = EncryptCommand(stream.ToArray());
                SocketAsyncEventArgs sendEventArgs = new SocketAsyncEventArgs();
                if (_clientSocket.Connected)
                {
                    sendEventArgs.SetBuffer(commandBytes, 0, commandBytes.Length);
                    _clientSocket.SendAsync(sendEventArgs);
                }
                else
                {
                    _unsentCommand = commandBytes;
                    ReconnectSocket();
                }
            }
        }

        /// <summary>
        /// This only makes an incoming message with this command name find a handler. Dispatch
        /// removes the handler after one use, so it must be registered again for each further
        /// message.
        /// </summary>
        public void RegisterCommand(CommandProcessor command)
        {
            lock (_commands) _commands.Add(command);
        }

        /// <summary>
        /// Resetting _otherServerTried lets one failed attempt fall through to the other server
        /// once. A synchronous SocketException from BeginConnect unlocks and moves straight to that
        /// other server, which locks again.
        /// </summary>
        private void ReconnectSocket()
        {
            _socketLocked = true;
            _otherServerTried = false;
            _clientSocket.Close();
            _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                Debug.Log("###### clientSocket.BeginConnect : ip : " + _ip + " port : " + _port);
                _clientSocket.BeginConnect(IPAddress.Parse(_ip), _port, ConnectCallback, _clientSocket);
            }
            catch (SocketException e)
            {
                Debug.Log("###### connect exception : ip : " + _ip + " port : " + _port +" message : " + e.Message);
                _socketLocked = false;
                TryToReconnectToSecondaryServer();
            }
        }

        /// <summary>
        /// EndConnect throws when the connect failed. If the other server has not been tried yet,
        /// the catch switches to it and returns while sends are still locked. Otherwise execution
        /// falls through and unlocks, and any held bytes remain until a later disconnected send
        /// replaces them. On success, receiving restarts with 500 ms timeouts and the held bytes go
        /// out synchronously.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                Socket client = ar.AsyncState as Socket;
                if (client != null)
                {
                    client.EndConnect(ar);
                }
                if (_clientSocket.Connected)
                {
                    _clientSocket.SendTimeout = 500;
                    _clientSocket.ReceiveTimeout = 500;
                    _clientSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None, ReceiveCallback, _clientSocket);
                    if (_unsentCommand != null)
                        _clientSocket.Send(_unsentCommand);
                    _unsentCommand = null;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("###### Socket connect exception : " + ex.Message + " ip : " + _ip + " port : " + _port);
                if (!_otherServerTried)
                {
                    TryToReconnectToSecondaryServer();
                    return;
                }
            }
            _socketLocked = false;
        }


        /// <summary>
        /// Despite the name, this switches to whichever entry of the same kind is not current, so
        /// primary goes to secondary and secondary goes back to primary. Setting _otherServerTried
        /// stops ConnectCallback from switching again. A failure here unlocks and rethrows to
        /// whichever caller started the reconnect.
        /// </summary>
        private void TryToReconnectToSecondaryServer()
        {
            _socketLocked = true;
            _otherServerTried = true;
            _clientSocket.Close();
            _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                Verify verify = Verify.Instance;
                JsonCollection server;
                if (!_isRatingServer )
                {
                   server = _isPrimaryServer ? verify.SecondaryMultiplayerServer : verify.PrimaryMultiplayerServer;
                }
                else
                {
                   server = _isPrimaryServer ? verify.SecondaryRatingServer : verify.PrimaryRatingServer;
                }

                _ip = server.IPAdress;
                _port = server.Port;
                _isPrimaryServer = !_isPrimaryServer;

                _clientSocket.BeginConnect(IPAddress.Parse(_ip), _port, ConnectCallback, _clientSocket);
            }
            catch (Exception ex)
            {
                Debug.Log("###### connect exception : ip : " + _ip + " port : " + _port + " message : " + ex.Message);
                _socketLocked = false;
                throw;
            }
        }

        /// <summary>
        /// When no pending processor has the extracted name, the message is dropped.
        /// </summary>
        private void ProcessCommands(String strMessage)
        {
            String commandName = GetCommandName(strMessage);
            CommandProcessor cmdProcessor;
            lock (_commands) cmdProcessor = _commands.FirstOrDefault(item => item.CommandName == commandName);
            if(cmdProcessor != null)
            {
                cmdProcessor.ProcessCommand(strMessage);
                lock (_commands) _commands.Remove(cmdProcessor);
            }
        }

        /// <summary>
        /// A decrypted payload starting with '{' is JSON text and takes the string path. Otherwise
        /// the first byte selects the name, and any unlisted id is treated as "newAccount". An
        /// empty payload skips the JSON check and throws in GetCommandNum when it reads data[0].
        /// </summary>
        private void ProcessCommand(byte[] commandBytes)
        {
            if (commandBytes.Length > 0 && commandBytes[0] == '{')
            {
                ProcessCommands(Encoding.UTF8.GetString(commandBytes));
                return;
            }
            byte cmdByte = GetCommandNum(commandBytes);
            string commandName = string.Empty;
            switch (cmdByte)
            {
                case 1:
                    commandName = "newAccount";
                    break;
                case 2:
                    commandName = "newPerson";
                    break;
                case 101:
                    commandName = "saveRating";
                    break;
                case 102:
                    commandName = "getRating";
                    break;
                default:
                    commandName = "newAccount";
                    break;
            }
            CommandProcessor cmdProcessor;
            lock (_commands) cmdProcessor = _commands.FirstOrDefault(item => item.CommandName == commandName);
            if (cmdProcessor != null)
            {
                cmdProcessor.ProcessCommand(commandBytes);
                lock (_commands) _commands.Remove(cmdProcessor);
            }
        }

        /// <summary>
        /// The name is assumed to follow as "cmd":" with no spaces. For {"cmd":"getRating"}, "cmd"
        /// sits at index 2, so reading starts at 2+3+3=8 and stops at the next quote, giving
        /// getRating. With {"cmd": "x"} it stops at once and gives an empty name. Without "cmd",
        /// IndexOf returns -1 and reading starts at index 5.
        /// </summary>
        private String GetCommandName( String jsonMessage)
        {
            String result = String.Empty;
            int pos = jsonMessage.IndexOf("cmd",StringComparison.Ordinal);
            int ibeg = pos + "cmd".Length + 3;
            for (int i = ibeg; i < jsonMessage.Length; i++)
            {
                if (jsonMessage[i] == '\"') break;
                result += jsonMessage[i];
            }

            return result;
        }

        /// <summary>
        /// The encryption uses AES-CBC with PKCS7 padding, a fixed key and a fixed IV. Base64 never
        /// contains '\n', so the appended newline is a safe frame end. For example, 20 UTF-8 bytes
        /// pad to 32 cipher bytes, which become 44 Base64 characters plus '\n', 45 bytes in all.
        /// </summary>
        private byte[] ValidatedEncryptCommand(string jsonCommand)
        {
            ICryptoTransform encryptor = _aes.CreateEncryptor();
            Byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(jsonCommand);
            Byte[] resultArray = encryptor.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            String commandText =  System.Convert.ToBase64String(resultArray);
            commandText += '\n';
            return System.Text.Encoding.UTF8.GetBytes(commandText);
        }

        private byte[] ValidatedEncryptCommand(byte[] command)
        {
            ICryptoTransform encryptor = _aes.CreateEncryptor();
             
            Byte[] resultArray = encryptor.TransformFinalBlock(command, 0, command.Length);
            String commandText = System.Convert.ToBase64String(resultArray);
            commandText += '\n';
            return System.Text.Encoding.UTF8.GetBytes(commandText);
        }

        private byte[] EncryptCommand(string jsonCommand)
        {
            if (_aes != null)
            {
                return ValidatedEncryptCommand(jsonCommand);
            }
            CreateAes();
            return ValidatedEncryptCommand(jsonCommand);
        }
        public byte[] EncryptCommand(byte[] command)
        {
            if (_aes != null)
            {
                return ValidatedEncryptCommand(command);
            }
            CreateAes();
            return ValidatedEncryptCommand(command);
        }

        /// <summary>
        /// The input must be the Base64 text of one line, without its newline. Bad Base64 throws
        /// FormatException and bad padding throws CryptographicException, and either one escapes
        /// ReceiveCallback before the receive is re-armed.
        /// </summary>
        private string ValidatedDecryptCommand(byte[] encryptedBytes)
        {
            string str = System.Text.Encoding.UTF8.GetString(encryptedBytes);
            Byte[] toDecrypArray = System.Convert.FromBase64String(str);
            ICryptoTransform decryptor = _aes.CreateDecryptor();
            Byte[] decryptedArray = decryptor.TransformFinalBlock(toDecrypArray, 0, toDecrypArray.Length);
            String result = System.Text.Encoding.UTF8.GetString(decryptedArray);
            return result;

        }
        private byte[] ValidatedDecryptCommandBytes(byte[] encryptedBytes)
        {
            string str = System.Text.Encoding.UTF8.GetString(encryptedBytes);
            Byte[] toDecrypArray = System.Convert.FromBase64String(str);
            ICryptoTransform decryptor = _aes.CreateDecryptor();
            Byte[] decryptedArray = decryptor.TransformFinalBlock(toDecrypArray, 0, toDecrypArray.Length);
            return decryptedArray;
        }

        private string DecryptCommand(byte[] encryptedBytes)
        {
            if (_aes != null)
            {
                return ValidatedDecryptCommand(encryptedBytes);
            }
            CreateAes();
            return ValidatedDecryptCommand(encryptedBytes);
        }
        public byte[] DecryptCommandBytes(byte[] encryptedBytes)
        {
            if (_aes != null)
            {
                return ValidatedDecryptCommandBytes(encryptedBytes);
            }
            CreateAes();
            return ValidatedDecryptCommandBytes(encryptedBytes);
        }

        /// <summary>
        /// Close is reached only when the socket reports itself connected. Closing completes the
        /// pending receive, and ReceiveCallback then sees Connected as false and returns.
        /// </summary>
        public void CloseSocket()
        {
            if (_clientSocket != null)
            {
                if (_clientSocket.Connected)
                {
                    _clientSocket.Shutdown(SocketShutdown.Both);
                    _clientSocket.Close();
                }
            }
        }

        /// <summary>
        /// This caps both a single read and a pending unterminated line at 100000 bytes.
        /// </summary>
        private const int BUFFER_SIZE = 100000;
        private byte[] _recieveBuffer = new byte[BUFFER_SIZE];

        private byte[] _concatBuffer = new byte[BUFFER_SIZE];
        private int _concatLength = 0;
        /// <summary>
        /// This is true while _concatBuffer holds an unterminated line of _concatLength bytes.
        /// </summary>
        private bool _concatBufferUsed = false;

        private bool _isRatingServer = false;
        private bool _isPrimaryServer=false;
        private bool _otherServerTried = false;
        /// <summary>
        /// This holds the bytes of a send made while disconnected. ConnectCallback sends them after
        /// a successful reconnect and then clears the field.
        /// </summary>
        private byte[] _unsentCommand;
    }
}
