/*
 * Sends a particle trail along a position tween and stops emission once the tween disables itself;
 * Start leaves both idle until Play is called.
 */
using System.Collections;
using UnityEngine;

public class EffectConvertTicket : MonoBehaviour {

	private ParticleSystem _paticleSystem;
	private TweenPosition _tween;

	private void Start() {

		_paticleSystem = particleSystem;
		_tween = GetComponentInChildren<TweenPosition>();

		_paticleSystem.enableEmission = false;
		_tween.enabled = false;
	}
	
	public IEnumerator Play( Vector3 from, Vector3 to, float duration = 0.6f) {

		// The tween starts at the to argument and ends at the from argument.
		_tween.from = to;
		_tween.to = from;
		_tween.duration = duration;
		_tween.ResetToBeginning();
		_tween.PlayForward();
		_paticleSystem.time = 0;
		_paticleSystem.enableEmission = true;
		_paticleSystem.Play();
		while( _tween.enabled ){
			yield return 0;
		}
		_paticleSystem.enableEmission = false;
	}
}
