// Stand-in for EZ GUI's control interfaces and delegates, written for this project.
public interface IUIObject
{
	object Data { get; set; }
}

public interface IUIListObject : IUIObject
{
	int Index { get; }
}

public interface IKeyFocusable
{
}

public delegate void EZValueChangedDelegate(IUIObject obj);

public delegate void EZKeyboardCommitDelegate(IKeyFocusable control);
