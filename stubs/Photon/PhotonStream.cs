// Stand-in for Photon's PhotonStream and PhotonMessageInfo (Photon networking): what
// OnPhotonSerializeView writes to (or reads from) and when and by whom it was sent.
using System.Collections.Generic;

public class PhotonStream
{
    readonly List<object> data = new List<object>();
    int read;
    internal PhotonStream(bool write) { isWriting = write; }

    public bool isWriting { get; }
    public void SendNext(object obj) { data.Add(obj); }
    public object ReceiveNext() { return data[read++]; }
}

public class PhotonMessageInfo
{
    internal PhotonMessageInfo(PhotonPlayer sender, double timestamp) { this.sender = sender; this.timestamp = timestamp; }
    public PhotonPlayer sender { get; }
    /// <summary>When it was sent, in seconds of game time (Photon's server time).</summary>
    public double timestamp { get; }
}
