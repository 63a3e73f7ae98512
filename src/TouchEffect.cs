/*
 * Places the child particle systems at the pointer in front-UI space: they start playing when
 * button 0 goes down, follow the pointer while it is held, and stop on release.
 */
using UnityEngine;

public class TouchEffect : MonoBehaviour {
	Transform transform_;
	ParticleSystem[] particles_;
	
	Camera camera_;
	float uiScale_;

	// Use this for initialization
	void Awake () {
		transform_ = transform;
		particles_ = GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem particle in particles_){
			particle.Stop();
		}
		camera_ = GameObject.FindGameObjectWithTag("Camera_FrontUI").camera;
		// The parent's x scale is used to turn world coordinates back into that parent's scaled
		// space.
		uiScale_ = camera_.transform.parent.localScale.x;

	}
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonDown(0)){
			Vector3 pos = camera_.ScreenToWorldPoint(Input.mousePosition);
			// Only x and y are rescaled. For example, with a scale of 0.002 a world x of 1 becomes
			// 500.
			pos.x /= uiScale_;
			pos.y /= uiScale_;
			
			transform_.localPosition = pos;
			foreach(ParticleSystem particle in particles_){
				particle.Play();
			}
		}else if(Input.GetMouseButton(0)){
			Vector3 pos = camera_.ScreenToWorldPoint(Input.mousePosition);
			pos.x /= uiScale_;
			pos.y /= uiScale_;
			transform_.localPosition = pos;
		}else if(Input.GetMouseButtonUp(0)){
			foreach(ParticleSystem particle in particles_){
				particle.Stop();
			}
		}
	}
}
