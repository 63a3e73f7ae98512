// The start of the game: builds what Unity's scene held (the UI root and its camera, PartManager
// with its fade, and the objects whose components the code finds and never creates), then runs
// the player loop with the console (stubs/Console) on standard input.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Start();
		new GameConsole(Console.Out).Run(Console.In);
	}

	public static PartManager Start()
	{
		// Touches reach the game only while its input is on, as NGUI read the game's Input.
		UICamera.inputEnabled = () => Input.enable;

		GameObject uiRoot = new GameObject("UI Root");
		uiRoot.AddComponent<UIRoot>();
		uiRoot.AddComponent<NGUIUtilScalableUIRoot>();
		GameObject camera = new GameObject("Camera");
		camera.tag = "Camera_FrontUI";
		camera.transform.SetParent(uiRoot.transform, false);
		camera.AddComponent<UICamera>();
		Camera uiCamera = camera.AddComponent<Camera>();
		// NGUI's camera: orthographic, one unit to half the screen's height, as the UI root scales.
		uiCamera.orthographic = true;
		uiCamera.orthographicSize = 1f;
		// The battle's cameras, found by name (Part_Battle, TouchInput, EnemyMonstorManager); the
		// battle's is the main camera (BGController).
		GameObject battleCamera = new GameObject("Battle_Camera");
		battleCamera.tag = "MainCamera";
		battleCamera.AddComponent<Camera>();
		new GameObject("CameraEnemy").AddComponent<Camera>();

		new GameObject("TextMessage").AddComponent<TextMessage>().colorCodePairs = new[] {
			new TextMessage.ColorCodePair { name = "[Red]", code = "[ff0000]" }, new TextMessage.ColorCodePair { name = "[Yellow]", code = "[ffff00]" } };
		new GameObject("URLObject").AddComponent<URLObject>();
		new GameObject("WWWManager").AddComponent<WWWManager>();
		new GameObject("ResourceManager").AddComponent<ResourceManager>();
		new GameObject("Loader").AddComponent<Loader>();
		new GameObject("Sound").AddComponent<Sound>();
		new GameObject("StaminaManager").AddComponent<StaminaManager>();
		new GameObject("Noah").AddComponent<NoahHandler>();

		// Each fade is a child named after its class; its art is a placeholder.
		GameObject fadeObj = new GameObject("FadeMng");
		FadeMng fade = fadeObj.AddComponent<FadeMng>();
		foreach (Type type in new[] { typeof(Fade_None), typeof(Fade_AllMask), typeof(Fade_BattleStart), typeof(Fade_OPMask) })
		{
			GameObject f = Placeholders.NewObject(type.Name);
			f.transform.SetParent(fadeObj.transform, false);
			f.AddComponent(type);
		}

		GameObject partObj = new GameObject("PartManager");
		partObj.tag = "PartManager";
		PartManager partManager = partObj.AddComponent<PartManager>();
		Serialized.Set(partManager, "startPart", PartManager.ePart.Start);
		Serialized.Set(partManager, "startFadeType", FadeMng.eType.AllMask);
		Serialized.Set(partManager, "DefaultFadeType", FadeMng.eType.AllMask);
		Serialized.Set(partManager, "fade", fade);
		partManager.uiParent = uiRoot.transform;
		return partManager;
	}
}
