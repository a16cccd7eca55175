using System.Collections.Generic;

/// <summary>
/// One dialog: its speeches in the order they are spoken.
/// </summary>
public class DialogsData
{
    public List<Speech> Speeches = new List<Speech>();
}
