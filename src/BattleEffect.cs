/*
 * Pooled effect behaviour that returns itself to a recorded home parent and deactivates once none
 * of its child particle systems is playing and its NGUI tweens report idle. If Initialize runs
 * before Start, it fixes that home; otherwise Start records the current parent. Stop performs the
 * same return at once.
 */
using UnityEngine;

public class BattleEffect : MonoBehaviour
{
	private ParticleSystem[] _particleSystems;
	private UITweener[] _tweens;
	private Transform _parent;
	private bool _isInitialized = false;
	
	private void Start()
	{
		if (!_isInitialized)
		{
			_particleSystems = GetComponentsInChildren<ParticleSystem>();
			_parent = transform.parent;
			_tweens = NGUITweenUtility.GetTweeners(gameObject);
			_isInitialized = true;
		}
	}
	
	public void Initialize(Transform parent)
	{
		if (!_isInitialized)
		{
			_particleSystems = GetComponentsInChildren<ParticleSystem>();
			_parent = parent;
			_tweens = NGUITweenUtility.GetTweeners(gameObject);
			_isInitialized = true;
		}
	}
	
	private void Update()
	{
		bool isStopping = true;
		// An empty array leaves isStopping true, so only the tweens decide.
		foreach (ParticleSystem particleSystem in _particleSystems)
		{
			if (particleSystem.isPlaying)
			{
				isStopping = false;
				break;
			}
		}
		if (NGUITweenUtility.IsPlaying(_tweens))
        {
            isStopping = false;
        }
        
		if (isStopping)
		{
			transform.parent = _parent;
            NGUITweenUtility.Play(_tweens);
			gameObject.SetActive(false);
		}
	}
	
	public void Stop()
	{
		transform.parent = _parent;
        NGUITweenUtility.Play(_tweens);
		gameObject.SetActive(false);
	}
}
