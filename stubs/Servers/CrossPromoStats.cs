// Stand-in for the cross-promo statistics server: reads the banner show/click records the game sends over TCP
// ([size][version][command 1 show|2 click][application][name length][banner id, UTF-16 big-endian], lengths as big-endian shorts) and logs them.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

sealed class CrossPromoStats
{
    readonly Servers _servers;

    public CrossPromoStats(Servers servers)
    {
        _servers = servers;
        servers.Accept("CrossPromo", Serve);
    }

    // Records until the game closes the connection.
    void Serve(TcpClient client)
    {
        using (client)
        using (var reader = new BinaryReader(client.GetStream()))
        {
            try
            {
                while (true)
                {
                    int size = Short(reader);
                    byte version = reader.ReadByte(), command = reader.ReadByte(), application = reader.ReadByte();
                    int length = Short(reader);
                    if (size != 7 + length) throw new InvalidDataException("record size " + size + " for a name of " + length);
                    string banner = Encoding.BigEndianUnicode.GetString(reader.ReadBytes(length));
                    _servers.Log("crosspromo " + (command == 1 ? "show" : command == 2 ? "click" : "command " + command)
                        + " version " + version + " application " + application + " banner " + banner);
                }
            }
            catch (InvalidDataException e) { _servers.Log("crosspromo dropped: " + e.Message); }
            catch (IOException) { }   // the game closed the connection
        }
    }

    static int Short(BinaryReader reader)
    {
        byte[] b = reader.ReadBytes(2);
        if (b.Length < 2) throw new EndOfStreamException();
        return (b[0] << 8) | b[1];
    }
}
