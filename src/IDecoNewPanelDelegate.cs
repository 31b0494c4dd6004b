/// <summary>
/// Receiver of DecoNewPanel's three buttons; the panel keeps one delegate and forwards each tap
/// with itself as the argument.
/// </summary>
public interface IDecoNewPanelDelegate
{
	void OnClickedDecoNewPanelStash(DecoNewPanel panel);

	void OnClickedDecoNewPanelDeside(DecoNewPanel panel);

	void OnClickedDecoNewPanelDelete(DecoNewPanel panel);
}
