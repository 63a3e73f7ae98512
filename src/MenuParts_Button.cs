/*
 * Wraps the UIButton components and the collider on one object so that enabling, visual state and
 * reported state change together. The collider's enabled flag is treated as the recorded state.
 */
using UnityEngine;

public class MenuParts_Button : MonoBehaviour
{

	private UIButton[] uiButtons_;

	new private Collider collider_;

	bool bDisabledColorAlways_;

	// Use this for initialization
	void Awake()
	{
		uiButtons_ = GetComponents<UIButton>();

		collider_ = collider;
	}
	
	public void setEnable(bool bEnable, bool bImmediate = false)
	{
		if (uiButtons_ == null)
		{
			Awake();
		}
		// Nothing changes when the collider already matches, so repeated calls do not replay the
		// state transition.
		if (collider_.enabled == bEnable) return;

		foreach (UIButton uiButton in uiButtons_)
		{
			if (uiButton.enabled == false)
			{
				uiButton.enabled = true;
			}
			uiButton.SetState((bEnable) ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, bImmediate);
		}

		collider_.enabled = bEnable;
	}

	public bool isEnabled()
	{
		return collider_.enabled;
	}

    public UIButtonColor.State getState()
    {
        return uiButtons_[0].state;
    }

	public void setStateColor()
	{
		UIButton uiButton = uiButtons_[0];

		UIWidget[] uiWidgets = GetComponentsInChildren<UIWidget>(true);

		foreach (UIWidget uiWidget in uiWidgets)
		{
			// Inactive children are included, and each widget gets the default or disabled colour
			// according to the collider state.
			uiWidget.color = ((collider_.enabled) ? uiButton.defaultColor : uiButton.disabledColor);
		}
	}

	public void setEnableColliderOnly()
	{
		collider_.enabled = true;
	}

	public void setDisabledColorAlways(bool bEnable)
	{
		bDisabledColorAlways_ = bEnable;
	}

	void Update()
	{
		// Forces the Disabled state every frame while the flag is set, overriding any state set
		// elsewhere.
		if (bDisabledColorAlways_)
		{
			foreach (UIButton uiButton in uiButtons_)
			{
				uiButton.SetState(UIButtonColor.State.Disabled, true);
			}
		}
	}
}
