/*
 * Moves this object left under physics while it is low enough and not caught, and sends it back to
 * its start position once it passes x = -300. LateUpdate keeps its height at or below -70. Trigger
 * contacts set the caught flag and switch which of two child objects is visible.
 */
using UnityEngine;

public class DL_Crett : MonoBehaviour
{
    /// <summary>
    /// 最大速度
    /// </summary>
    private const float MAX_SPEED = 0.6f;
    /// <summary>
    /// どれか捕まれているか？
    /// </summary>
    public bool bCatch_;

    private Transform transform_;
    private Rigidbody2D rigidbody_;
    private Vector3 startPos_;
    private GameObject a_;
    private GameObject b_;

    // Use this for initialization
    void Start () {
        transform_ = this.transform;
        rigidbody_ = this.rigidbody2D;
        startPos_ = transform_.localPosition;
        // Both children must exist under these exact names, because setA switches them on every
        // StageTrigger contact.
        a_ = transform_.Find("ResourcesDL_Crett_A").gameObject;
        b_ = transform_.Find("ResourcesDL_Crett_B").gameObject;
    }
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Physics runs only while localPosition.y is at or below -281 and nothing holds the object.
    /// Example: at velocity.x -0.2, a force of 3 pushes left; once velocity.x reaches -0.6 or
    /// lower, it is clamped to exactly -0.6 and the vertical velocity is kept.
    /// </summary>
    void FixedUpdate ()
    {
        //体の動く場所が限定されているので それに合うように座標調整
        if (transform_.localPosition.y > -281f || bCatch_)
            return;

        //前に移動
        if (rigidbody_.velocity.x > -MAX_SPEED)
            rigidbody_.AddForce(-Vector2.right * 3);
        else
            rigidbody_.velocity = new Vector2(-MAX_SPEED, base.rigidbody2D.velocity.y);

        //画面端まで移動したら 戻す
        if(transform_.localPosition.x < -300)
            transform_.localPosition = startPos_;
    }

    /// <summary>
    /// Runs after Update each frame, so any height above -70 is pulled back down. Example: y = -50
    /// becomes -70, while y = -300 is left as it is.
    /// </summary>
    void LateUpdate()
    {
        //地面にめり込んだら戻す
        if (transform_.localPosition.y > -70f)
        {
            Vector3 pos = transform_.localPosition;
            pos.y = -70;
            transform_.localPosition = pos;
        }
    }

    /// <summary>
    /// A CatchCollision contact freezes the movement in FixedUpdate until the matching exit.
    /// Entering StageTrigger shows A and hides B.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collider) {
        if(collider.tag == "CatchCollision")
            bCatch_ = true;
        if(collider.gameObject.name == "StageTrigger")
            setA(true);
    }
    void OnTriggerExit2D(Collider2D collider) {
        if(collider.tag == "CatchCollision"){
            bCatch_ = false;
        }
        if(collider.gameObject.name == "StageTrigger"){
            // Leaving StageTrigger stops horizontal motion and keeps vertical velocity, then shows
            // B again.
            rigidbody_.velocity = new Vector2(0, base.rigidbody2D.velocity.y);
            setA(false);
        }
    }

    /// <summary>
    /// a_ and b_ are always set to opposite active states.
    /// </summary>
    private void setA(bool bA)
    {
        a_.SetActive(bA);
        b_.SetActive(!bA);
    }
}
