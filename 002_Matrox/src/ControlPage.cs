/// <summary>
/// Gives a wizard page's title and each navigation button's label and enabled state.
/// </summary>
public interface ControlPage
{
	string TitleText { get; }
	bool BackButtonEnabled { get; }
	bool NextButtonEnabled { get; }
	bool CancelButtonEnabled { get; }
	string BackButtonText { get; }
	string NextButtonText { get; }
	string CancelButtonText { get; }
}
