// Stand-in for Photon's PhotonView and Photon.MonoBehaviour (Photon networking): the networked
// identity of an object made by PhotonNetwork.Instantiate (its id and owner), and the
// photonView shortcut of Photon's MonoBehaviour.
public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public PhotonPlayer owner;
    public int ownerId { get { return owner != null ? owner.ID : 0; } }
    public bool isMine { get { return owner != null && owner == PhotonNetwork.player; } }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}
