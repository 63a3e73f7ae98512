/*
 * Drives one arm of a 2D crane claw that pivots on a HingeJoint2D, switching it between kinematic
 * posing and physics-driven gripping. Initialize must run first: it caches components, splits the
 * child colliders into arm-body colliders and a catch collider, and fixes the angle limits. The
 * state methods then toggle trigger flags, kinematic mode and the joint motor. Coroutines animate
 * the angle: KeepAngle holds a pose and later re-enables collisions, OpenJointCoroutine swings the
 * arm open, and the menu coroutines rotate it without physics. FixedUpdate clamps the angle and
 * records _currentAngle, which KeepPause freezes during a pause.
 */
using UnityEngine;
using System.Collections;

public class CraneArm : MonoBehaviour 
{
	//arm を開く角度とつかむ角度.
	float _openAngle;
	float _closeAngle;
	//初期角度.
	float _initialAngle;
	
	Transform _transform;
	HingeJoint2D _joint;
	Rigidbody2D _rigidbody;
	Collider2D[] _colliders;
	/// <summary>
	/// Copy of the joint motor; because JointMotor2D is a struct, edits here only reach the joint
	/// when assigned back to _joint.motor.
	/// </summary>
	JointMotor2D _motor;
	
	float _mass;
	float _baseMass;
	/// <summary>
	/// Pose restored by RotateAroundAnchor before each rotation, so rotations never accumulate
	/// drift.
	/// </summary>
	Vector3 _baseLocalPosition;
	
	/// <summary>
	/// When true, FixedUpdate stops clamping the angle and only zeroes the x and y rotation.
	/// </summary>
	bool _isRolling;
	bool _asOpposite;
	
	//pause時のアーム変化防止のためのフラグ.
	bool _is_paused;
	
	//「しばらくcolliderとの衝突を無効にする」用.
	float _no_collision_time;
	/// <summary>
	/// Stays null when no child is tagged CatchCollision or arm_type is 3; every use checks for
	/// null.
	/// </summary>
	Collider2D _catch_collisions;
	BoxCollider2D _catch_collision_box;
	/// <summary>
	/// Full catch-box size; SetDownState shrinks the box from it and SetCatchState restores it.
	/// </summary>
	Vector2 _catch_collision_box_base_size;
	
	//アームパワーを外部から変更するためのもの.
	float _grip_power;
	float _motor_speed;
	
	//角度を維持するか？(サポートするcollisionくんに衝突対策).
	bool _keep_angle_enable;
	
	/// <summary>
	/// Initialize the specified mass, motorSpeed, gripPower, openAngle, closeAngle and initalAngle.
	/// </summary>
	/// <param name="mass">Mass.</param>
	/// <param name="motorSpeed">Motor speed.</param>
	/// <param name="gripPower">Grip power.</param>
	/// <param name="openAngle">Open angle.</param>
	/// <param name="closeAngle">Close angle.</param>
	/// <param name="initalAngle">Inital angle.</param>
	/// <param name="arm_type">Collision area is changed by the arm kind. 1=normal, 2=wide, 3=notch </param>
	public void Initialize(float mass, float motorSpeed, float gripPower, float openAngle, float closeAngle, float initalAngle=0, int arm_type=1)
	{
		_transform = transform;
		_baseLocalPosition = _transform.localPosition;
		_joint = GetComponent<HingeJoint2D>();
		
		_motor_speed = motorSpeed;
		_motor = _joint.motor;
		_motor.motorSpeed = CraneActionParameter.speed_arm_close * _motor_speed;
		_grip_power = gripPower;
		_motor.maxMotorTorque = CraneActionParameter.torque_arm * gripPower;
		_joint.motor = _motor;
		
		_rigidbody = rigidbody2D;
		Collider2D[] cols = GetComponentsInChildren<Collider2D>();
		System.Collections.Generic.List<Collider2D> c = new System.Collections.Generic.List<Collider2D>();
		foreach (var col in cols)
		{
			// Colliders tagged CraneCatchPoint fall into neither branch and are left untouched by
			// this class.
			if (col.tag != "CatchCollision" && col.tag != "CraneCatchPoint")
			{
				//アーム本体のコライダー.
				c.Add(col);
			}
			else if (col.tag == "CatchCollision")
			{//もみじおろし風アームの中心、
				if(col is BoxCollider2D)
				{
					_catch_collision_box = col as BoxCollider2D;
					_catch_collision_box_base_size = _catch_collision_box.size;
				}
				//アームタイプ-もみじおろしアームの中心collision以外は起動時に有効化.
				if( arm_type != 3)
				{
					// If several children carry the CatchCollision tag, the last one found is
					// kept.
					_catch_collisions = col;
				}
			}
		}
		_colliders = c.ToArray();
		
		_baseMass = mass;
		_mass = mass;
		_rigidbody.mass = mass;
		
		_initialAngle = initalAngle;
		_openAngle = openAngle;
		_closeAngle = closeAngle;
		
		//アームタイプ-もみじおろしアームは開き-閉じ角度幅が小さい.
		if( arm_type == 2)
		{
			// Pulls the close angle 4 degrees toward zero, e.g. 30 becomes 26 and -30 becomes -26,
			// narrowing the gap between open and close.
			_closeAngle = closeAngle - Mathf.Sign(closeAngle) * 4f;
		}
		else if(arm_type == 3)
		{
			_closeAngle = closeAngle - Mathf.Sign(closeAngle) * 4f;
		}
		
		// The arm starts posed, kinematic and with its body colliders as triggers, so it does not
		// react to physics until a later state method changes that.
		RotateAroundAnchor(_initialAngle);
		SetCollision(false);
		_rigidbody.isKinematic = true;
		_joint.useMotor = false;
		
		_isRolling = false;
	}
	
	/// <summary>
	/// Sets the grip.
	/// </summary>
	/// <param name="grip">Grip.</param>
	public void SetGrip(float grip)
	{
		///GUIでの調整で掴む力が変更されたときの処理.
		if(_grip_power != grip)
		{
			_grip_power = grip;
			// Only the cached copy changes here; the joint receives the new torque at the next
			// SetCatchState.
			_motor.maxMotorTorque = CraneActionParameter.torque_arm * _grip_power;
		}
	}
	
	/// <summary>
	/// Nos the physic initialize. in menu.
	/// </summary>
	public void NoPhysicInitialize()
	{
		_transform = transform;
		_baseLocalPosition = _transform.localPosition;
		_joint = GetComponent<HingeJoint2D>();
		rigidbody2D.isKinematic = true;
		// Rolling mode stops FixedUpdate clamping. _initialAngle is whatever Initialize stored, or
		// 0 if it never ran.
		_isRolling = true;
		_asOpposite = false;
		RotateAroundAnchor(_initialAngle);
		
	}
	
	/// <summary>
	/// Sets the state of the stand by.
	/// </summary>
	public void SetStandByState()
	{
		SetCollision(false);
		if (_catch_collisions != null)
		{
			_catch_collisions.isTrigger = true;
		}
	
		_rigidbody.isKinematic = true;
		RotateAroundAnchor(_initialAngle);
		_joint.useMotor = false;

		_isRolling = false;
		// Countdown in seconds consumed by KeepAngle; when it reaches zero, body collisions come
		// back and the catch collider becomes solid.
		_no_collision_time= CraneActionParameter.time_no_arm_collision;
		// The flag guards against starting a second KeepAngle loop while one is still running.
		if(!_keep_angle_enable)
		{
			_keep_angle_enable = true;
			StartCoroutine(KeepAngle(_initialAngle));
		}
	}

	/// <summary>
	/// Opens the arm.
	/// </summary>
	public void OpenArm()
	{
		// Zeroing the timer and clearing the flag makes a running KeepAngle exit at its next check
		// without restoring collisions.
		_no_collision_time = 0;
		if (_catch_collisions != null)
		{
			_catch_collisions.isTrigger = true;
		}
        RotateAroundAnchor(_initialAngle);
        _rigidbody.velocity = Vector2.zero;
		_rigidbody.isKinematic = false;
		_joint.useMotor = false;
		_keep_angle_enable = false ;
		StartCoroutine("OpenJointCoroutine");
	}

	/// <summary>
	/// Sets the state of the down.
	/// </summary>
	public void SetDownState()
	{
		_keep_angle_enable = false;
		if (_catch_collisions != null)
		{
			_catch_collisions.isTrigger = true;
		}
		SetCollision(true);
		_rigidbody.isKinematic = false;
		_joint.useMotor = false;
		if (_catch_collision_box != null)
		{
			// Shrinks the catch box to 80% while lowering, e.g. 1 by 2 becomes 0.8 by 1.6.
			_catch_collision_box.size = 0.8f * _catch_collision_box_base_size;
		}
	}
	
	/// <summary>
	/// Sets the state of the catch.
	/// </summary>
	public void SetCatchState()
	{
		if(_catch_collision_box != null)
		{
			_catch_collision_box.size = _catch_collision_box_base_size;
		}
		_motor.motorSpeed = CraneActionParameter.speed_arm_close * _motor_speed;
		_motor.maxMotorTorque = CraneActionParameter.torque_arm * _grip_power;
		SetCollision(true);
		_rigidbody.isKinematic = false;
		// Pushes the refreshed speed and torque to the joint; the motor then closes the arm
		// against whatever it holds.
		_joint.motor = _motor;
		_joint.useMotor = true;
		_keep_angle_enable = false;
		// Stops the open-hold loop so it no longer snaps the arm back to the open angle.
		StopCoroutine("OpenJointCoroutine");
	}

	/// <summary>
	/// Sets the state of the rise up.
	/// </summary>
	public void SetRiseUpState()
	{
		_keep_angle_enable = false;
		SetCollision(true);
		_rigidbody.isKinematic = false;
		// Keeps the motor settings applied at the last SetCatchState, so the grip continues while
		// rising.
		_joint.useMotor = true;
	}

	/// <summary>
	/// Sets the state of the throw.
	/// </summary>
	public void SetThrowState()
	{
		SetCollision(false);
		_rigidbody.isKinematic = true;
		_joint.useMotor = false;
		_isRolling = true;
		_keep_angle_enable = false;
	}

	/// <summary>
	/// Sets the state of the give up.
	/// </summary>
	public void SetGiveUpState()
	{
		SetCollision(false);
		_rigidbody.isKinematic = false;
		_joint.useMotor = false;
	}

	/// <summary>
	/// Changes the mass.
	/// </summary>
	/// <param name="toMass">To mass.</param>
	public void ChangeMass(float toMass = -1)
	{
		// Any negative value, including the default -1, restores the mass given to Initialize.
		if (toMass < 0)
		{
			//指定なしなら初期質量に戻す
			toMass = _baseMass;
		}
		
		if (toMass != _mass)
		{
			_mass = toMass;
			_rigidbody.mass = _mass;
		}
	}




	IEnumerator KeepAngle(float angle)
	{
		while (_keep_angle_enable)
		{
			RotateAroundAnchor(angle);
			yield return null;
			
			// The timer only counts down while this loop runs, and it keeps re-posing the arm
			// every frame until the flag is cleared.
			if (_no_collision_time > 0)
			{
				_no_collision_time -= Time.deltaTime;
				
				if (_no_collision_time <= 0)
				{
					SetCollision(true);
					if (_catch_collisions != null)
					{
						_catch_collisions.isTrigger = false;
					}
				}
			}
		}
	}

	
	void FixedUpdate()
	{
		if (_asOpposite)
		{
			return;
		}
		
		// Recorded every physics step; KeepPause reads it as the angle to freeze.
		_currentAngle = _transform.localEulerAngles.z;
		if (!_isRolling)
		{
			// eulerAngles.z is in 0 to 360 and is mapped into -180 to 180, e.g. 350 becomes -10,
			// before it is clamped between the open and close angles.
			float angleZ = _transform.eulerAngles.z;
			while (angleZ > 180)
			{
				angleZ -= 360;
			}
			while (angleZ < -180)
			{
				angleZ += 360;
			}
			
			float max = Mathf.Max(_openAngle, _closeAngle);
			float min = Mathf.Min(_openAngle, _closeAngle);
			
			if (angleZ > max)
			{
				angleZ = max;
			}
			else if (angleZ < min)
			{
				angleZ = min;
			}
			
			_transform.localEulerAngles = Vector3.forward * angleZ;
		}
		else
		{
			Vector3 localAngle = _transform.localEulerAngles;
			localAngle.x = 0;
			localAngle.y = 0;
			_transform.localEulerAngles = localAngle;
		}
	}




	void SetCollision(bool use)
	{
		foreach (var col in _colliders)
		{
			col.isTrigger = !use;
		}
	}

	/// <summary>
	/// Rotates the around anchor.
	/// </summary>
	/// <param name="angle">Angle.</param>
	public void RotateAroundAnchor(float angle)
	{
		_transform.localPosition = _baseLocalPosition;
		_transform.localEulerAngles = Vector3.zero;
		// The anchor is converted to world space after the rotation is reset to zero, so the pivot
		// point does not depend on the previous angle.
		_transform.RotateAround(_transform.localToWorldMatrix.MultiplyPoint3x4(_joint.anchor), Vector3.forward, angle);
	}


	IEnumerator OpenJointCoroutine()
	{
		const float threshold = 100;
		
		while (true)
		{
			if (_is_paused)
			{
				yield return null;
				continue;
			}
			
			float angleZ = _transform.eulerAngles.z;
			while (angleZ > 180)
			{
				angleZ -= 360;
			}
			while (angleZ < -180)
			{
				angleZ += 360;
			}
			
			// Stops once within one step size of the open angle. With speed_arm_open at 1 and a
			// 0.02 s frame, each step is 2 degrees and the loop ends within 1 degree.
			if (Mathf.Abs(angleZ - _openAngle) < CraneActionParameter.speed_arm_open)
			{
				break;
			}
			
			if (angleZ > _openAngle)
			{
				angleZ = Mathf.Max(angleZ - CraneActionParameter.speed_arm_open * threshold * Time.deltaTime, _openAngle);
			}
			else
			{
				angleZ = Mathf.Min(angleZ + CraneActionParameter.speed_arm_open * threshold * Time.deltaTime, _openAngle);
			}
			
			RotateAroundAnchor(angleZ);
			yield return null;
		}
		
		// Direction from open to close, e.g. open 10 and close -30 give -40, so sign is -1.
		float sign = _closeAngle - _openAngle;
		while (sign > 180)
		{
			sign -= 360;
		}
		while (sign < -180)
		{
			sign += 360;
		}
		sign = Mathf.Sign(sign);
		
		while (true)
		{
			if (_is_paused)
			{
				yield return null;
				continue;
			}
			
			float deltaSign = _transform.eulerAngles.z - _openAngle;
			while (deltaSign > 180)
			{
				deltaSign -= 360;
			}
			while (deltaSign < -180)
			{
				deltaSign += 360;
			}
			deltaSign = Mathf.Sign(deltaSign);
			
			// With the numbers above, an arm at 5 gives deltaSign -1 and a product of 1, so it
			// snaps back to 10; an arm at 15 gives -1 and is left alone. The arm can open wider
			// but cannot close past the open angle until SetCatchState stops this loop.
			if (sign * deltaSign >= 0)
			{
				RotateAroundAnchor(_openAngle);
			}
			
			yield return null;
		}
	}
	
	public bool isRotatingInMenu
	{
		get;
		private set;
	}
	
	public bool toOpeningInMenu
	{
		get;
		private set;
	}
	
	public float _currentAngle
	{
		get;
		private set;
	}
	
	/// <summary>
	/// メニュー画面でアームの角度を初期位置に回転させる
	/// </summary>
	public void InitializeArmAngleInMenu()
	{
		RotateAroundAnchor(_initialAngle);
		
		// Marks the next menu move as an opening one; OpenArmInMenu clears it and CloseArmInMenu
		// sets it again.
		toOpeningInMenu = true;
	}
	
	/// <summary>
	/// アームを開く/閉じるの回転を、指定した倍率分早くする。
	/// </summary>
	/// <param name="speed">倍率。1の時が通常速度</param>
	public IEnumerator OpenArmInMenu(float speed = 1f)
	{
		const float threshold = 200;
		isRotatingInMenu = true;
		toOpeningInMenu = false;
		
		while (true)
		{
			//pause処理はskip優先でおｋ
			if (_is_paused)
			{
				yield return null;
				continue;
			}
			
			float angleZ = _transform.eulerAngles.z;
			while (angleZ > 180)
			{
				angleZ -= 360;
			}
			while (angleZ < -180)
			{
				angleZ += 360;
			}
			
			if (Mathf.Abs(angleZ - _openAngle) < 2f)
			{
				break;
			}
			
			if (angleZ > _openAngle)
			{
				// Turns at 200 degrees per second times speed, e.g. speed 2 at 0.02 s per frame
				// gives 8 degrees per frame.
				angleZ = Mathf.Max(angleZ - threshold * speed * Time.deltaTime, _openAngle);
			}
			else
			{
				angleZ = Mathf.Min(angleZ + threshold * speed * Time.deltaTime, _openAngle);
			}
			
			RotateAroundAnchor(angleZ);
			yield return null;
		}
		//最後の最後に強引に位置を修正
		RotateAroundAnchor(_openAngle);
		isRotatingInMenu = false;
		yield break;
	}
	
	/// <summary>
	/// アームを閉じる/開くの回転を、指定した倍率分早くする。
	/// </summary>
	/// <param name="speed">倍率。1の時が通常速度</param>
	public IEnumerator CloseArmInMenu(float speed = 1f)
	{
		const float threshold = 200;
		isRotatingInMenu = true;
		toOpeningInMenu = true;
		
		while (true)
		{
			//pause処理はskip優先でおｋ
			if (_is_paused)
			{
				yield return null;
				continue;
			}
			
			float angleZ = _transform.eulerAngles.z;
			while (angleZ > 180)
			{
				angleZ -= 360;
			}
			while (angleZ < -180)
			{
				angleZ += 360;
			}
			
			if (Mathf.Abs(angleZ - _closeAngle) < 2f)
			{
				break;
			}
			
			if (angleZ > _closeAngle)
			{
				angleZ = Mathf.Max(angleZ - threshold * speed * Time.deltaTime, _closeAngle);
			}
			else
			{
				angleZ = Mathf.Min(angleZ + threshold * speed * Time.deltaTime, _closeAngle);
			}
			
			RotateAroundAnchor(angleZ);
			yield return null;
		}
		//最後の最後に強引に位置を修正
		RotateAroundAnchor(_closeAngle);
		isRotatingInMenu = false;
		yield break;
		
	}


	/// <summary>
	/// アーム動作を停止する。
	/// </summary>
	/// <param name="isPause">If set to <c>true</c> is pause.</param>
	public void SetPause(bool isPause)
	{
		_is_paused=isPause;
		if (_is_paused)
		{
			// Started by name so that StopCoroutine with the same name can end it on resume.
			StartCoroutine("KeepPause");
		}
		else
		{
			StopCoroutine("KeepPause");
		}
	}
	
	IEnumerator KeepPause()
	{
		// Freezes the angle from the last FixedUpdate and the angular velocity at the moment of
		// pausing, and reapplies both every frame until stopped.
		float angle = _currentAngle;
		float angVel = _rigidbody.angularVelocity;
		while (true)
		{
			_rigidbody.angularVelocity = angVel;
			RotateAroundAnchor(angle);
			yield return null;
		}
	}
}
