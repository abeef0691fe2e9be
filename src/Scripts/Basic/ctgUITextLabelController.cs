using UnityEngine;

// The floating name over a ship (built by UIHelper.BuildLabel): Display places and colours it
// and draws it while it is shown, Show brings it on screen, Hide takes it off, Remove retires it.
public class ctgUITextLabelController {
	private ctgStats stats;
	private UIHelper ctgUIHelper;
	private Color color = Color.white;
	private Rect labelRect = new Rect(0, 0, 150, 30);
	private bool visible;

	public ctgUITextLabelController(ctgStats stats) {
		this.stats = stats;
		ctgUIHelper = UIHelper.GetSceneUIHelper();
		visible = false;
	}

	public void Display(Color c, Vector3 screenPos, Rect r) {
		color = c;
		labelRect = r;
		if (visible) {
			Draw();
		}
	}

	public void Show() {
		if (visible || stats == null) {
			return;
		}
		visible = true;
		Draw();
	}

	public void Hide() {
		visible = false;
	}

	public void Remove() {
		visible = false;
		stats = null;
	}

	void Draw() {
		if (stats == null || ctgUIHelper == null) {
			return;
		}
		Color save = GUI.color;
		GUI.color = color;
		GUI.Label(labelRect, stats.objectName, ctgUIHelper.superSmallTextCenteredButton);
		GUI.color = save;
	}
}
