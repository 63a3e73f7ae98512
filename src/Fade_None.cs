/*
 * Completes at once: clears bFade_ and ends without touching anything.
 */
using System.Collections;

public class Fade_None : FadeBase
{
	protected override IEnumerator updateFade()
	{
		bFade_ = false;
		yield break;
	}
}
