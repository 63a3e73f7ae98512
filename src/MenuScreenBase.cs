/*
 * Base class for menu screens: InitializeMenu stores the MenuManager, and the other virtual hooks
 * do nothing or just wait, so subclasses override what they need.
 */
using UnityEngine;
using System.Collections;

public class MenuScreenBase : Photon.MonoBehaviour
{
	protected MenuManager menuManager_ = null;
	
	public virtual IEnumerator InitializeMenu( MenuManager menuManager, Hashtable args )
	{
		menuManager_ = menuManager;
		yield break;
	}

	public virtual void FinalizeMenu( bool isFading ){}
	
	public virtual IEnumerator FinalizeMenuRoutine( bool isFading )
	{
		// A non-negative id marks a pending tutorial step; it is posted if master data has the
		// entry, and reset to -1 either way so it is not posted twice.
		if (LocalSaveData.Instance.GetUpdateTutorialId () >= 0) {
			// エリアIDがMasterData上に存在しているかの確認を取らないとエラーが起きる
			Param_m_tutorial mTutorial = MasterData.getTutorialData(LocalSaveData.Instance.GetUpdateTutorialId());

			if( mTutorial != null )
				yield return Tutorial.Instance.StartCoroutine (NetworkUtility.PostTutorialStep (mTutorial.bit_flag, false));

			LocalSaveData.Instance.UpdateTutorialPlayed (-1);
		}
		yield break;
	}

	protected virtual IEnumerator execute()
	{
		while( !Input.enable ){ yield return 0; }
	}
	
	public virtual IEnumerator InitializeTween()
	{
		yield break;
	}
	
	public virtual IEnumerator FinalizeTween()
	{
		yield break;
	}
	
	public virtual void BeforeFadeOutCB(){}
	
	public IEnumerator SocialGraphRoutine( string snsUpText, string bragText )
	{
		if( menuManager_ == null ){ yield break; }
		
		MenuParts_SocialGraphWindow sgParts_ = menuManager_.GetMenuPartsComponent<MenuParts_SocialGraphWindow>( "Prefabs/GUI/Menu/Panel_Invitation_Window" );
		MenuParts_BragWindow bwParts_ = menuManager_.GetMenuPartsComponent<MenuParts_BragWindow>( "Prefabs/GUI/Battle/Panel_common_window" );
		if( sgParts_ == null || bwParts_ == null ){ yield break; }
		
		MenuParts_MainUI mainParts_ = menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();
		// The main UI's sub-window back callback is cleared while the brag window and then the
		// social graph window run in turn, and is restored afterwards.
		MenuParts_MainUI.ButtonCB tmpButtonCB = mainParts_.getButtonCB_SubWondowBackButton;
		mainParts_.SetButtonCB_SubWindowButton( null );
		yield return StartCoroutine( bwParts_.BragWindowRoutine( bragText ) );
		yield return StartCoroutine( sgParts_.SocialGraphWindowRoutine( snsUpText ) );
		mainParts_.SetButtonCB_SubWindowButton( tmpButtonCB );
	}
}
