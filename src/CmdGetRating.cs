using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Asks for the table of one Rating.RatingType. Binary reply: [102][int32 count], then per row
/// userName and country (length-prefixed UTF-8) and the value (int32). The rows are logged.
/// </summary>
public class CmdGetRating : CommandProcessor
{
    private const byte COMMAND_NUM = 102;

    public int ratingType;

    public override bool ProcessCommand(byte[] data)
    {
        if (data == null || data.Length < 5 || data[0] != COMMAND_NUM)
            return false;

        using (BinaryReader reader = new BinaryReader(new MemoryStream(data, 1, data.Length - 1), Encoding.UTF8))
        {
            int count = reader.ReadInt32();
            Debug.Log("Rating " + ratingType + ": " + count + " rows");
            for (int i = 0; i < count; i++)
            {
                string userName = reader.ReadString();
                string country = reader.ReadString();
                Debug.Log((i + 1) + ". " + userName + " (" + country + ") " + reader.ReadInt32());
            }
        }
        return true;
    }

    public CmdGetRating Data(int ratingType)
    {
        this.CommandName = "getRating";
        this.ratingType = ratingType;

        return this;
    }
}
