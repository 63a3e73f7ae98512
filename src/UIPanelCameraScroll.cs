/// <summary>
/// A panel whose contents are scrolled by moving a camera (UIDraggableCameraExtend) rather than
/// by clipping.
/// </summary>
public class UIPanelCameraScroll : UIPanel
{
	/// <summary>
	/// Has the panel rebuild its draw matrix on the next update, so colour changes made while the
	/// camera scrolls show.
	/// </summary>
	public void ForceMatrixUpdateEnabled()
	{
		SetDirty();
	}
}
