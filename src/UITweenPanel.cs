/*
 * Plays the tweens on this object once when it starts, sets tweensFinished when they stop, and
 * destroys the object unless _dontDestroy is set; CreateTweenPanel loads a prefab from Resources
 * and adds it under a UI root.
 */
using UnityEngine;
using System.Collections;

public class UITweenPanel : MonoBehaviour {

    public bool tweensFinished { get; private set; }
    public GameObject _gameobject { get; private set; }
    [SerializeField]
    private bool _dontDestroy;

	void Start () {
        _gameobject = gameObject;
        StartCoroutine(OneTimePlay());
	}

    /// <summary>
    /// Tweenのない状態のパネルに状態を持ってくるだけ
    /// </summary>
    private IEnumerator OneTimePlay()
    {
        var tweens = NGUITweenUtility.GetTweeners(_gameobject, string.Empty);
        NGUITweenUtility.Play(tweens, string.Empty);

        // 終了するまで待つ
        while ( NGUITweenUtility.IsPlaying(tweens, string.Empty) )
        {
            yield return 0;
        }
        tweensFinished = true;
        if ( !_dontDestroy ) Destroy(_gameobject);
    }

    public static GameObject CreateTweenPanel(GameObject uiRoot, string prefabPath)
    {
        return NGUITools.AddChild(uiRoot, (GameObject)Resources.Load(prefabPath));
    }
}
