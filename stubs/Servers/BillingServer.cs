// Stand-in for the game's billing verification server: TLS 1.2 on 127.0.0.1 with its own self-signed certificate and the
// client's certificate asked for; each command an AES+Base64 line: register a purchase -> [1][payment id], verify a payment
// -> [2][status][payment id], the status Error (not paid) unless test code switches Servers.BillingStatus.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

sealed class BillingServer
{
    // The game's AES key and IV constants (GALMEZA.Utils), as they stand.
    const string CryptKey = "REPLACE_WITH_KEY";
    const string InitializationVector = "REPLACE_WITH_IV_";
    static readonly string[] Statuses = { "Error", "TryAgain", "Success" };

    readonly Servers _servers;
    readonly X509Certificate2 _certificate;
    readonly Dictionary<string, long> _payments = new Dictionary<string, long>();   // purchase token -> payment id

    public BillingServer(Servers servers)
    {
        _servers = servers;
        using (RSA key = RSA.Create(2048))
        using (X509Certificate2 cert = new CertificateRequest("CN=billing server", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
            _certificate = X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
        servers.Accept("Billings", client => { _ = Serve(client); });
    }

    // One TLS session a connection; a command a line, each answered in one line.
    async Task Serve(TcpClient client)
    {
        using (client)
        using (var tls = new SslStream(client.GetStream(), false, (sender, certificate, chain, errors) => certificate != null))
        {
            try
            {
                await tls.AuthenticateAsServerAsync(_certificate, true, SslProtocols.Tls12, false);
                _servers.Log("billing TLS session " + tls.SslProtocol + " " + tls.CipherAlgorithm + ", client certificate " + tls.RemoteCertificate.Subject);
                var reader = new StreamReader(tls, Encoding.ASCII);
                for (string line = await reader.ReadLineAsync(); line != null; line = await reader.ReadLineAsync())
                {
                    byte[] answer = Answer(Crypt(Convert.FromBase64String(line), false));
                    if (answer == null) break;
                    byte[] framed = Encoding.ASCII.GetBytes(Convert.ToBase64String(Crypt(answer, true)) + "\n");
                    await tls.WriteAsync(framed, 0, framed.Length);
                }
            }
            catch (Exception e) when (e is IOException || e is AuthenticationException || e is FormatException || e is CryptographicException)
            {
                _servers.Log("billing connection closed: " + e.Message);
            }
        }
    }

    byte[] Answer(byte[] command)
    {
        if (command.Length == 9 && (command[0] == 2 || command[0] == 4))   // verify: [2|4 subscription][payment id]
        {
            long paymentId = BinaryPrimitives.ReadInt64BigEndian(command.AsSpan(1));
            byte status;
            lock (_payments) status = _payments.ContainsValue(paymentId) ? _servers.BillingStatus : (byte)0;
            _servers.Log("billing verify " + (command[0] == 4 ? "subscription " : "") + "payment " + paymentId + " -> " + Statuses[status]);
            var answer = new byte[10];
            answer[0] = 2;
            answer[1] = status;
            BinaryPrimitives.WriteInt64BigEndian(answer.AsSpan(2), paymentId);
            return answer;
        }
        if (command.Length > 2 && (command[0] == 1 || command[0] == 3))   // register: [1|3 subscription][email][token][product]...
        {
            int at = 2 + command[1];
            foreach (int prefix in new[] { 2, 4 })
            {
                // the token's length: [0][n] up to 255 characters, else four little-endian bytes; the one that ends the command
                if (at + prefix > command.Length) break;
                int tokenLength = prefix == 2 ? (command[at] == 0 ? command[at + 1] : -1) : BitConverter.ToInt32(command, at);
                int product = at + prefix + tokenLength;
                if (tokenLength < 0 || product < 0 || product >= command.Length || product + 1 + command[product] + 2 != command.Length) continue;
                string token = Encoding.UTF8.GetString(command, at + prefix, tokenLength);
                long paymentId;
                lock (_payments)
                    if (!_payments.TryGetValue(token, out paymentId)) _payments[token] = paymentId = _payments.Count + 1;
                _servers.Log("billing register " + (command[0] == 3 ? "subscription " : "") + Encoding.UTF8.GetString(command, product + 1, command[product])
                    + " of '" + Encoding.UTF8.GetString(command, 2, command[1]) + "', token " + token + ", application " + command[command.Length - 2]
                    + ", consumable " + command[command.Length - 1] + " -> payment " + paymentId);
                var answer = new byte[9];
                answer[0] = 1;
                BinaryPrimitives.WriteInt64BigEndian(answer.AsSpan(1), paymentId);
                return answer;
            }
        }
        _servers.Log("billing: unknown command of " + command.Length + " bytes");
        return null;
    }

    static byte[] Crypt(byte[] data, bool encrypt)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Encoding.UTF8.GetBytes(CryptKey);
            byte[] iv = Encoding.UTF8.GetBytes(InitializationVector);
            return encrypt ? aes.EncryptCbc(data, iv) : aes.DecryptCbc(data, iv);
        }
    }
}
