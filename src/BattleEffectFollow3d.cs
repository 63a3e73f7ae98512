/*
 * Keeps an effect placed on a leader transform, converting the leader's world position to NGUI
 * space every frame and passing a per-frame hook to subclasses. Initialize must come before Play:
 * it caches components and stops, which disables emission and deactivates the object, and Play
 * does not reactivate it.
 */
using UnityEngine;

public class BattleEffectFollow3d : MonoBehaviour
{
	private ParticleSystem[] _particleSystems;
	private Transform _transform;
	
	private Transform _leader;
	private bool _isPlaying = false;
	
	public void Initialize()
	{
		_transform = transform;
		_particleSystems = GetComponentsInChildren<ParticleSystem>();
		Stop();
	}
	
	public void Play(Transform leader)
	{
		_leader = leader;
		_isPlaying = true;
		_transform.eulerAngles = _leader.eulerAngles;
		foreach (ParticleSystem particleSystem in _particleSystems)
		{
			particleSystem.enableEmission = true;
		}
	}
	
	public void Stop()
	{
		_isPlaying = false;
		foreach (ParticleSystem particleSystem in _particleSystems)
		{
			particleSystem.enableEmission = false;
		}
		gameObject.SetActive(false);
	}
	
	private void Update()
	{
		if (_isPlaying && _leader != null)
		{
			_transform.position = NGUIPositionConverter.NGUIfromWorld(_leader.position);
			_Update();
		}
		
		if (_leader == null)
		{
			gameObject.SetActive(false);
		}
	}

	protected virtual void _Update()
	{
	}
}
