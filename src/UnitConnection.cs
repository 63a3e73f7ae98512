/*
 * Draws a chain between two units using the sprites found under this object. Initialize hides them
 * and caches their transforms. SetConnection records both units and shows the sprites. Each frame,
 * Update centers the object between the two units, rotates it along the line between them and
 * stretches the sprites by their distance. RemoveConnection clears the pair and hides the sprites;
 * an index of -1 marks the connection free for reuse.
 */
using UnityEngine;

public class UnitConnection : MonoBehaviour {

    public int _targetIdx { get; private set; }
    public int _childIdx { get; private set; }

    Transform targetTransform_ = null, childTransform_ = null;
    Transform _parental = null;
    SpriteRenderer[] _renderers;
    /// <summary>
    /// Initialize fills at most three slots, and Update uses all three.
    /// </summary>
    Transform[] _children = new Transform[3];

	// Use this for initialization
	public void Initialize () {
        _targetIdx = -1;
        _childIdx = -1;
        targetTransform_ = null;
        childTransform_ = null;
        _parental = transform;
        _renderers = GetComponentsInChildren<SpriteRenderer>();

        for (int i = 0; i < _renderers.Length; i++) {
            _renderers[i].enabled = false;
            _children[i] = _renderers[i].transform;
        }
	}
	
	// Update is called once per frame
	private void Update () {
        if (_parental != null && childTransform_ != null)
        {
            _parental.position = (targetTransform_.position + childTransform_.position) / 2;

            Vector3 diff = targetTransform_.position - childTransform_.position;
            diff.z = 0;
            // Adding 90 degrees to the Atan2 angle aligns the local y axis with the line between
            // the two units.
            _parental.eulerAngles = new Vector3(0,0,Mathf.Rad2Deg * Mathf.Atan2(diff.y, diff.x) + 90);

            var dist = diff.magnitude;
            // For example, at distance 2, the middle piece is stretched to 2.14 and the end pieces
            // sit 0.84 below and 0.88 above the center.
            _children[0].localScale = new Vector3(1, 1.07f * dist, 1);
            _children[1].localPosition = 0.42f * dist * Vector3.down;
            _children[2].localPosition = 0.44f * dist * Vector3.up;
        }
    }

    public void SetConnection(BattleUnitBase target, BattleUnitBase child) {
        _targetIdx = target._index;
        targetTransform_ = target._transform;
        _childIdx = child._index;
        childTransform_ = child._transform;

        for (int i = 0; i < _renderers.Length; i++)
        {
            _renderers[i].enabled = true;
        }
    }

    public void setRenderEnable(bool enable)
    {
        // Free connections stay hidden even when enable is true.
        if (_targetIdx < 0)
        {
            return;
        }

        for (int i = 0; i < _renderers.Length; i++)
        {
            _renderers[i].enabled = enable;
        }
    }

    public void RemoveConnection() { // 明示的に鎖が消えたとき
        _targetIdx = -1;
        _childIdx  = -1;
        targetTransform_ = null;
        childTransform_ = null;

        for (int i = 0; i < _renderers.Length; i++) {
            _renderers[i].enabled = false;
        }
    }
}
