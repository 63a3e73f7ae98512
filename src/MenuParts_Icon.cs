/*
 * Holds the shared parts of a menu icon: it looks up child objects under BG_Grid by path, then
 * offers small setters that switch those objects on or off. Subclasses override Initialize to add
 * their own lookups, and InitializeParts is the entry point that triggers it. Every setter assumes
 * InitializeParts or Initialize has already run and that the named children exist.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_Icon : MonoBehaviour
{
	public enum eMenuIconType
	{
		Icon_Item,
		Icon_Unit,
		Icon_Clane,
	}

	public Transform objRootTransform_;
	protected bool isInit_ = false;
	protected GameObject objHangRoot_;
	protected GameObject objLevelRoot_;
	protected GameObject objBackGround_;
	protected GameObject objButtonRoot_;
	protected GameObject objBackGroundPlate_;
	protected GameObject objBackGroundBrown_;
	protected Collider colliderButton_;
	protected GameObject objIcon_Get_;
	protected eMenuIconType enumIconType_ = eMenuIconType.Icon_Unit;


	protected virtual void Initialize()
	{
		// The guard only takes effect once a subclass sets isInit_, because this method leaves it
		// unchanged.
		if( isInit_ == true ) return;

		objRootTransform_ = transform;
		objButtonRoot_ = objRootTransform_.FindChild( "BG_Grid" ).gameObject;
		colliderButton_ = objButtonRoot_.GetComponent<Collider>();

		objHangRoot_ = objRootTransform_.FindChild( "BG_Grid/Hang" ).gameObject;
		objLevelRoot_ = objRootTransform_.FindChild( "BG_Grid/Lv" ).gameObject;
		objBackGround_ = objRootTransform_.FindChild( "BG_Grid/Grid" ).gameObject;
		objBackGroundPlate_ = objRootTransform_.FindChild( "BG_Grid/Grid_plate" ).gameObject;
		objBackGroundBrown_ = objRootTransform_.FindChild( "BG_Grid/Grid_Brown" ).gameObject;
		objIcon_Get_ = objRootTransform_.FindChild("BG_Grid/Icon_Get" ).gameObject;
		// The get marker starts hidden until SetIconGetActive turns it on.
		objIcon_Get_.SetActive( false );
	}


	public virtual void InitializeParts( Hashtable args )
	{
		Initialize();
	}

	public virtual void SetDrawIcon( bool flg )
	{
		objHangRoot_.SetActive( flg );
	}

	public bool IsDrawIconActive()
	{
		// Returns false rather than throwing when the hang root was never looked up.
		if( objHangRoot_ != null )
		{
			return objHangRoot_.activeSelf;
		}

		return false;
	}

	public virtual void SetDrawBack( bool flg )
	{
		objBackGround_.SetActive( flg );
	}

	public void SetDrawLevel( bool flg )
	{
		objLevelRoot_.SetActive( flg );
	}

	public GameObject GetButtonObject()
	{
		return objButtonRoot_;
	}

	public void SetIconGetActive( bool flg )
	{
		objIcon_Get_.SetActive( flg );
	}

	/// <summary>
	/// The brown grid is toggled together with the plate, so a later SetChangeDrawGrid call can
	/// override the brown state set here, and the reverse.
	/// </summary>
	public void SetDrawPlate( bool flg )
	{
		objBackGroundPlate_.SetActive( flg );
		objBackGroundBrown_.SetActive( flg );
	}

	public void SetChangeDrawGrid( bool isGridWhiteDraw )
	{
		// Keeps exactly one of the white and brown grids active; for example, false hides Grid and
		// shows Grid_Brown.
		if( isGridWhiteDraw )
		{
			objBackGround_.SetActive( true );
			objBackGroundBrown_.SetActive( false );
		}
		else
		{
			objBackGround_.SetActive( false );
			objBackGroundBrown_.SetActive( true );
		}
	}

	public void EnableButtonCollider( bool flg )
	{
		// Tolerates a BG_Grid with no Collider.
		if( colliderButton_ != null )
		{
			colliderButton_.enabled = flg;
		}
	}

	public eMenuIconType GetIconType()
	{
		return enumIconType_;
	}
}
