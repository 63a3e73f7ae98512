/*
 * Sets up a menu icon for an item. Initialize shows the item hang root, hides the monster root and
 * finds the three caption popups, and the setters change the item sprite. AppearItemInfo is a
 * coroutine: it hides every caption, fills and shows the one matching the requested alignment,
 * replays that caption's tweens and yields until they finish.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_IconItem : MenuParts_Icon
{
	public enum eInfoPopUpAlign
	{
		Left,
		Right,
		Center,
		Max,
	}
	
	private UISprite itemSprite_;
	
	private UITweener[] tweenInfoPupUp_;
	private UILabel labelItemName_;
	private UILabel labelItemInfoName_;
	
	private Transform transform_;
	private Transform tCaptionL_ ;
	private Transform tCaptionC_ ;
	private Transform tCaptionR_ ;
	
	protected override void Initialize()
	{
		if( isInit_ == true ) return;
		
		base.Initialize();
		transform_ = transform;
		
		itemSprite_ = objHangRoot_.transform.FindChild( "Item_Root/Sprite" ).GetComponent<UISprite>();
		objHangRoot_.transform.FindChild( "Monster_Root" ).gameObject.SetActive( false );
		objHangRoot_.transform.FindChild( "Item_Root" ).gameObject.SetActive( true );
		
		enumIconType_ = eMenuIconType.Icon_Item;
		
		tCaptionL_ = transform_.FindChild( "Caption_L" );
		tCaptionC_ = transform_.FindChild( "Caption_C" );
		tCaptionR_ = transform_.FindChild( "Caption_R" );
		
		// Set only after all lookups, so a second InitializeParts call skips them.
		isInit_ = true;
	}
	
	
	public override void InitializeParts( Hashtable args )
	{
		Initialize();
	}
	
	public IEnumerator AppearItemInfo( eInfoPopUpAlign align, string itemName, string itemInfo )
	{
        // The sound plays before the alignment check, so Max, which matches no caption, still
        // plays it and leaves every caption hidden.
        Sound.Instance.playSe(eSe.s_se5, false, 1f);
		
		Transform trans = null;
		
		// Hiding all three first means at most one caption is visible after this call.
		DisapperItemInfo();
		
		switch( align )
		{
			case eInfoPopUpAlign.Left:
				trans = tCaptionL_;
				break;
				
			case eInfoPopUpAlign.Center:
				trans = tCaptionC_;
				break;
				
			case eInfoPopUpAlign.Right:
				trans = tCaptionR_;
				break;
		}
		
		if( trans == null ) yield break;
		
		trans.gameObject.SetActive( true );
		tweenInfoPupUp_ = NGUITweenUtility.GetTweeners( trans, string.Empty );
		
		labelItemName_ = trans.FindChild( "Label_Title" ).GetComponent<UILabel>();
		labelItemInfoName_ = trans.FindChild( "Label_Title/Label_Caption" ).GetComponent<UILabel>();

		labelItemName_.text = itemName;
		labelItemInfoName_.text = itemInfo;
		
		// Rewinding each tweener lets a repeated popup start from its first frame instead of its
		// end state.
		foreach( UITweener tweener in tweenInfoPupUp_ )
		{
			tweener.ResetToBeginning();
		}
		
		NGUITweenUtility.Play( tweenInfoPupUp_, string.Empty );
		
		// Yields once per frame until no tweener is playing, so a caller that yields on this
		// coroutine waits for the whole popup animation.
		while( NGUITweenUtility.IsPlaying( tweenInfoPupUp_, string.Empty ) )
		{
			yield return null;
		}
	}
	
	public void DisapperItemInfo()
	{
		// Needs Initialize to have run, because the caption transforms are only found there.
		tCaptionL_.gameObject.SetActive( false );
		tCaptionC_.gameObject.SetActive( false );
		tCaptionR_.gameObject.SetActive( false );
	}
	
	public void SetItemSprite( string spriteName )
	{
		itemSprite_.spriteName = spriteName;
		// Resizes the widget to the new sprite's own pixel size.
		itemSprite_.MakePixelPerfect();
	}
	
	public void SetSpriteColor( Color color )
	{
		itemSprite_.color = color;
	}
}
