/*
 * Declares the Photon view serialization callback together with options for sync mode, which
 * transform or rigidbody parts are serialized, and ownership transfer.
 */
using ExitGames.Client.Photon;
using UnityEngine;



public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public enum ViewSynchronization
{
    Off,
    ReliableDeltaCompressed,
    Unreliable,
    UnreliableOnChange
}

public enum OnSerializeTransform
{
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All,
}

public enum OnSerializeRigidBody
{
    OnlyVelocity,
    OnlyAngularVelocity,
    All,
}


public enum OwnershipOption
{
    Fixed,
    Takeover,
    Request
}
