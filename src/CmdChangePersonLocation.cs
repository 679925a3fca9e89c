using UnityEngine;

/// <summary>
/// Reply shape: the command name in cmd and one entry per location in data.
/// </summary>
public class ChangePersonLocationView
{
  public string cmd;
  public ChangePersonLocation[] data;
}

public class ChangePersonLocation
{
    public int locationId;
}
