/*
 * Holds a child object during an animation: each physics step zeroes the child's 2D velocity, and
 * FinishAnimation moves the child to this object's parent, then destroys this holder.
 */
using UnityEngine;

public class BattleUnitAnimation : MonoBehaviour {
    private Rigidbody2D _childBody;
    private Transform _transform;
    private Transform _childTrans;

	void Start () {
        _transform = transform;
        if( _transform.childCount > 0 ) {
            _childTrans = _transform.GetChild(0);
            _childBody = _childTrans.rigidbody2D;
        }
        else {
            Destroy(gameObject);
        }
	}

    void FixedUpdate()
    {
        _childBody.velocity = Vector2.zero;
    }

    void FinishAnimation()
    {
        _childTrans.parent = _transform.parent;
        Destroy(gameObject);
    }
}
