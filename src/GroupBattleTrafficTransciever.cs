/*
 * A Photon view component that carries GroupBattleTraffic data between clients. On each send it
 * packs the local traffic plus every _other_traffics_send entry (prefixed "00", "01", …) into one
 * Hashtable with a "rcv_time" stamp. On receive it accepts only the view owner's data, unpacks it
 * into traffic and _other_traffics_rcv, and handles the stamp. Master or offline clients store the
 * stamp; other clients record timestamp differences that Update averages into _time_rag_av. Remote
 * views register themselves with GroupBattleDataManager once it exists. traffic must be assigned
 * before serialization does anything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GroupBattleTrafficTransciever : Photon.MonoBehaviour
{
    /// <summary>
    /// Threshold in seconds, used both for time without traffic and for the average lag.
    /// </summary>
    public const float _SHUT_DOWN_RAG = 5f;

    public GroupBattleTraffic traffic
    {
        private get;
        set;
    }

    /// <summary>
    /// Static, so one value is shared by every instance of this component.
    /// </summary>
    private static double rcv_time;
    /// <summary>
    /// Only created for remote views while connected; otherwise it stays null.
    /// </summary>
    private List<double> delta_time;

    public float _time_rag_av;

    public float _no_traffic_time;

    public int _auid;

    private List<float> _serialize_time = new List<float>();
    public int _serialize_per_second;

    public List<GroupBattleTraffic> _other_traffics_send = new List<GroupBattleTraffic>();
    public List<GroupBattleTraffic> _other_traffics_rcv = new List<GroupBattleTraffic>();

    public void Awake()
    {
        if (PhotonNetwork.connected && !photonView.isMine)
        {
            StartCoroutine(setInstance());

            delta_time = new List<double>();
        }
        // rcv_time is shared by every view, so this battle's own view clears the last battle's.
        if (photonView.isMine)
            rcv_time = 0;
        name += photonView.viewID;
    }

    private IEnumerator setInstance()
    {
        while (GroupBattleDataManager.instance == null)
            yield return 0;

        // Requires the owner's "auid" custom property to be set as an int.
        _auid = (int)photonView.owner.customProperties["auid"];

        yield return StartCoroutine(GroupBattleDataManager.instance.setFriendSide(this));
    }

    #region Script

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (traffic == null)
            return;

        if (stream.isWriting)
        {
            _serialize_time.Add(Time.time);

            ExitGames.Client.Photon.Hashtable data = new ExitGames.Client.Photon.Hashtable();
            traffic.createHash(ref data);

            for (int i = 0; i < _other_traffics_send.Count; i++)
                _other_traffics_send[i].createHash(ref data, i.ToString("00"));

            // Master or offline clients echo the last stored rcv_time. Other clients stamp the
            // data with this send's timestamp.
            if (PhotonNetwork.isMasterClient || !PhotonNetwork.connected)
                data.Add("rcv_time", rcv_time);
            else
                data.Add("rcv_time", info.timestamp);

            stream.SendNext(data);
            _no_traffic_time = 0f;
        }
        else if (info.sender.ID == photonView.ownerId)
        {
            _serialize_time.Add(Time.time);

            ExitGames.Client.Photon.Hashtable data = (ExitGames.Client.Photon.Hashtable)stream.ReceiveNext();
            traffic.fromHash(data);

            // The receive list grows to match the highest prefix present but never shrinks, so
            // entries beyond the current count keep their last values.
            for (int i = 0; data.ContainsKey(i.ToString("00") + "auid"); i++) {
                if (i >= _other_traffics_rcv.Count)
                    _other_traffics_rcv.Add(new GroupBattleTraffic());
                _other_traffics_rcv[i].fromHash(data, i.ToString("00"));
            }

            if (data.ContainsKey("rcv_time"))
            {
                if (PhotonNetwork.isMasterClient || !PhotonNetwork.connected)
                    rcv_time = (double)data["rcv_time"];
                else
                {
                    double send_time_check = (double)data["rcv_time"];
                    // Skips the echo while it is still 0. Example: echoed 100.0 and this packet
                    // stamped 100.4 adds 0.4 s.
                    if (send_time_check > 0)
                    {
                        delta_time.Add(info.timestamp - send_time_check);
                        // Keeps only the latest 120 samples.
                        if (delta_time.Count > 60 * 2) delta_time.RemoveAt(0);
                    }
                }
            }

            _no_traffic_time = 0f;
        }
    }

    private void Update()
    {
        _no_traffic_time += Time.deltaTime;

        // Waits for at least 30 samples. Because of this early return, the serialize rate below is
        // also only refreshed once that count is reached.
        if (delta_time == null || delta_time.Count < 60 / 2)
            return;

        double rag = 0;
        foreach (var d in delta_time)
            rag += d;
        _time_rag_av = (float)(rag / delta_time.Count);

        // After pruning, the list holds only the send and receive times from the last second, so
        // its count is the rate per second.
        _serialize_time.RemoveAll(a => Time.time - a > 1f);
        _serialize_per_second = _serialize_time.Count;
    }

    #endregion Script

    public bool havingTooLongRag()
    {
        if (_no_traffic_time > _SHUT_DOWN_RAG)
            return true;

        // Master or offline clients record no lag samples, so only silence counts for them.
        if (PhotonNetwork.isMasterClient || !PhotonNetwork.connected)
            return false;

        // Recomputes the average over whatever samples exist. With zero samples the division gives
        // NaN, the comparison is false, and the method returns false.
        double rag = 0;
        foreach (var d in delta_time)
            rag += d;
        _time_rag_av = (float)(rag / delta_time.Count);
        if (_time_rag_av > _SHUT_DOWN_RAG)
            return true;

        return false;
    }
}
