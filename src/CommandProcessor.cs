using System;
using UnityEngine;

/// <summary>
/// A JSON reply: the command name in cmd and its entries in data.
/// </summary>
[Serializable]
public class CommandView<T>
{
    public string cmd;
    public T[] data;
}

/// <summary>
/// Base of the server commands. Data(...) of a command sets CommandName and its public fields, which
/// CreateCommand serializes; TcpConnect hands the reply named CommandName back to ProcessCommand.
/// </summary>
public class CommandProcessor
{
    /// <summary>
    /// NonSerialized: the name is sent as cmd, not among the command's fields.
    /// </summary>
    [NonSerialized]
    public string CommandName;

    /// <summary>
    /// The command as the server reads it: {"cmd":name,"data":[fields]}.
    /// </summary>
    public string CreateCommand(CommandProcessor command)
    {
        return "{\"cmd\":\"" + command.CommandName + "\",\"data\":[" + JsonUtility.ToJson(command) + "]}";
    }

    /// <summary>
    /// A JSON reply that the game keeps nothing of: it is logged, and taken when it names this command.
    /// </summary>
    public virtual bool ProcessCommand(string str)
    {
        CommandView<ObjectInfo> view = JsonUtility.FromJson<CommandView<ObjectInfo>>(str);
        Debug.Log("Reply " + CommandName + ": " + str);
        return view != null && view.cmd == CommandName;
    }

    /// <summary>
    /// A binary reply: commands whose replies are JSON read it as UTF-8 text.
    /// </summary>
    public virtual bool ProcessCommand(byte[] data)
    {
        return ProcessCommand(System.Text.Encoding.UTF8.GetString(data));
    }

    /// <summary>
    /// The data entries of a JSON reply, or null when it does not parse.
    /// </summary>
    protected static T[] ReadData<T>(string str)
    {
        CommandView<T> view = JsonUtility.FromJson<CommandView<T>>(str);
        return view != null ? view.data : null;
    }
}
