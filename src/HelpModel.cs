using System;

/// <summary>One help page; the id names its image, e.g. 3 gives "Images/Help/help_3".</summary>
[Serializable]
public class HelpModel
{
	public int id;
}
