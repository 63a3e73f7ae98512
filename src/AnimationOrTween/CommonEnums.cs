/*
 * Declares tween and animation play direction and enable or disable conditions as signed values
 * (negative for reverse, positive for forward), plus button trigger events.
 */
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
}


public enum eButtonTrigger
{
	HoverOver,
	HoverOut,
	Press,
	Release,
	Select,
	Deselect,
	Click,
	DoubleClick,
	DragOver,
	DragOut,
}
