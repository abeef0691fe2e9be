// One choice under a console function (a frequency, a mount, a focus), as ctgUIBuilder lists them.
public class SubButton {
	public bool active;
	public string text;
	public string id;

	public SubButton() {
		active = false;
		text = string.Empty;
		id = string.Empty;
	}
}
