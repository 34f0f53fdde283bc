// Stand-in for the EZ GUI controls, which no registry serves: a small working replacement with only the
// members that the project's scripts call. They are components like any other.
using UnityEngine;

public class UIProgressBar : MonoBehaviour {
	public float Value;
}

public class UIStateToggleBtn : MonoBehaviour {
	public int StateNum;

	public void SetToggleState(int state) {
		StateNum = state;
	}
}

public class UIRadioBtn : MonoBehaviour {
	public int state;

	public void SetState(int value) {
		state = value;
	}
}

public class UIPanelManager : MonoBehaviour {
	GameObject shown;

	// Shows the child panel of that name and hides the one shown before.
	public void BringIn(string panelName) {
		if (shown != null) shown.SetActive(false);
		shown = Engine.objects.Find(o => o.name == panelName && o.transform.parent == transform);
		shown.SetActive(true);
	}
}
