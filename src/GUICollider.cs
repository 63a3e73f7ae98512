/// <summary>
/// Names of the UI layers; a value's name (ToString) is the layer name given to
/// LayerMask.NameToLayer and Utility.setLayer.
/// </summary>
public class GUICollider
{
	public enum eUI_PanelList
	{
		NGUIFrontUI_ViewScroll,
	}
}
