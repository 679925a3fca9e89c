using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Binary command 2 (newPerson). Request: [2] then personName (length-prefixed UTF-8), gender,
/// skinColor and face (bytes), accountId (int64). Reply: [2][int64 personId][personToken].
/// </summary>
public class CmdCreateNewPerson : CommandProcessor
{
    private const byte COMMAND_NUM = 2;

    /// <summary>
    /// Stores the new person's id and token and raises PersonTokenReady, which starts the session.
    /// </summary>
    public override bool ProcessCommand(byte[] data)
    {
        if (data == null || data.Length < 9 || data[0] != COMMAND_NUM)
            return false;

        using (BinaryReader reader = new BinaryReader(new MemoryStream(data, 1, data.Length - 1), Encoding.UTF8))
        {
            var networkController = NetworkController.Instance;
            networkController.PersonId = reader.ReadInt64();
            networkController.PersonToken = reader.BaseStream.Position < reader.BaseStream.Length ? reader.ReadString() : string.Empty;
            networkController.PersonTokenReady = true;
        }
        return true;
    }

    public MemoryStream MemoryData(string personName, byte personGender, byte skinColor, byte face, long accountId)
    {
        this.CommandName = "newPerson";

        MemoryStream stream = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
        {
            writer.Write(COMMAND_NUM);
            writer.Write(personName);
            writer.Write(personGender);
            writer.Write(skinColor);
            writer.Write(face);
            writer.Write(accountId);
        }
        return stream;
    }
}
