/*
 * Shows a paged information window whose pages are textures named in a comma-separated string.
 * BattleInfomationRoutine sorts the names, loads each page in turn and waits for OnClick_OK_Button
 * before moving to the next page. Input is switched off during every texture load and every tween,
 * and turned back on afterwards. Initialize must run first to cache the texture, the button label
 * and the tweeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIBattleInfomationWindow : MonoBehaviour {
	
	private UITweener[] _tweens;
	private bool _button_pressed;
	private string[] infoTexPaths_ = null;
	private UITexture infoTex_ = null;
	private int currentDrawTexIdx_;
	private UILabel buttonLabel_ = null;
	
	public IEnumerator Initialize(){
		var t = transform;
		
		Utility.setupButton(gameObject,true,eButtonTrigger.Click,this);
		_tweens = NGUITweenUtility.GetTweeners(gameObject,string.Empty);
		NGUITweenUtility.Stop(_tweens,string.Empty);

		infoTex_ = t.FindChild("Infomation/window/info").GetComponent<UITexture>();
		if(infoTex_ != null){
			infoTex_.mainTexture = null;
		}
		buttonLabel_ = t.FindChild("Infomation/OK_Button/next_label").GetComponent<UILabel>();
		if(buttonLabel_ != null){
			var smd = buttonLabel_.GetComponent<SimpleMessageDraw>();
			if(smd != null){
				// Removing this component leaves the button label under this script's control,
				// since the routine rewrites its text for each page.
				GameObject.DestroyImmediate(smd);
			}
		}
		
		yield break;
	}
	
	public IEnumerator BattleInfomationRoutine(string paths){
		if(infoTex_ == null){
			yield break;
		}
		
		if(string.IsNullOrEmpty(paths)){
			yield break;
		}
		
		infoTexPaths_ = paths.Split(',');
		if(infoTexPaths_ == null || infoTexPaths_.Length == 0){
			yield break;
		}
		
		var upperPath = "_Outside/Texture/Battle_Info/";
		
		// The names are sorted case-insensitively, so page order comes from the file names and not
		// from their order in the string.
		Array.Sort(infoTexPaths_,(a,b)=>{
			return string.Compare(a,b,true);
		});
		
		Input.enable = false;
		// The first page is loaded before the window is activated, so the window never opens with
		// no texture.
		yield return Loader.Instance.load<Texture2D>(upperPath + infoTexPaths_[0],(tex)=>{
			infoTex_.mainTexture = tex;
		});
		Input.enable = true;
		
		Sound.Instance.playSe(eSe.s_se5);
		buttonLabel_.text = TextMessage.Instance.getMessage(49);
		gameObject.SetActive(true);
		
		Input.enable = false;
		NGUITweenUtility.Play(_tweens,"in");
		while(NGUITweenUtility.IsPlaying(_tweens,string.Empty))
			yield return null;
		
		Input.enable = true;
		// The loop loads page 0 again, which keeps the loop the same for every page.
		for(var i = 0;i < infoTexPaths_.Length;i++){
			_button_pressed = false;
		
			Input.enable = false;
			yield return Loader.Instance.load<Texture2D>(upperPath + infoTexPaths_[i],(tex)=>{
				infoTex_.mainTexture = tex;
			});
			Input.enable = true;
			
			// Only the final page switches the button to a different message.
			if(i == infoTexPaths_.Length - 1){
				buttonLabel_.text = TextMessage.Instance.getMessage(6);
			}
			
			// A page whose texture failed to load is skipped without waiting for a click.
			if(infoTex_.mainTexture == null){
				continue;
			}
			
			while(_button_pressed==false)
				yield return null;
		}	
		
		Input.enable = false;
		NGUITweenUtility.Play(_tweens,"out");
		while(NGUITweenUtility.IsPlaying(_tweens,string.Empty))
			yield return null;
		
		Input.enable = true;
		
		gameObject.SetActive(false);
	}
	
	public void OnClick_OK_Button(){
		Sound.Instance.playSe(eSe.c_se1);
		_button_pressed = true;
	}
}
