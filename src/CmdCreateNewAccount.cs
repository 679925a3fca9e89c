using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Binary command 1 (newAccount). Request: [1] then userName, login, password, eMail, phone, uid
/// (length-prefixed UTF-8 strings), money (float), deviceId. Reply: [1][int64 accountId][accountToken].
/// </summary>
public class CmdCreateNewAccount : CommandProcessor
{
    private const byte COMMAND_NUM = 1;

    /// <summary>
    /// Stores the new account's id and token and raises AccountTokenReady, so that a person is created.
    /// </summary>
    public override bool ProcessCommand(byte[] data)
    {
        if (data == null || data.Length < 9 || data[0] != COMMAND_NUM)
            return false;

        using (BinaryReader reader = new BinaryReader(new MemoryStream(data, 1, data.Length - 1), Encoding.UTF8))
        {
            var networkController = NetworkController.Instance;
            long accountId = reader.ReadInt64();
            networkController.AccountId = accountId;
            networkController.AccountInfo.accountId = (int)accountId;
            networkController.AccountToken = reader.BaseStream.Position < reader.BaseStream.Length ? reader.ReadString() : string.Empty;
            networkController.AccountTokenReady = true;
        }
        return true;
    }

    public MemoryStream MemoryData(string userName, string login, string password, string eMail, string phone, string uid, float money, string deviceId)
    {
        this.CommandName = "newAccount";

        MemoryStream stream = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
        {
            writer.Write(COMMAND_NUM);
            writer.Write(userName);
            writer.Write(login);
            writer.Write(password);
            writer.Write(eMail);
            writer.Write(phone);
            writer.Write(uid);
            writer.Write(money);
            writer.Write(deviceId);
        }
        return stream;
    }
}
