/*
 * A Photon observer that streams a ColosseumTraffic on each serialize tick and estimates
 * round-trip lag. When writing, it stamps the send time, latches a loss once hp hits zero in
 * battle, and sends the hash together with the last timestamp received from the peer. When
 * reading, it updates the traffic, resets the no-traffic timer and, on a remote view, records how
 * long the echo of its own stamp took to return. Update averages the samples into _time_rag_av
 * once at least 30 exist.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;



//photon
public class ColosseumTrafficTransciever : Photon.MonoBehaviour
{
	public float? _test_delta = null;

	public const float _SHUT_DOWN_RAG = 5.0f;
	public static float _time_rag_av = 0;
	public static float _no_traffic_time = 0;

	public ColosseumTraffic traffic
	{
		private get;
		set;
	}

	public ColosseumTrafficTransciever sendTrndciever
	{
		private get;
		set;
	}


	double rcv_time = 0;
	List<double> delta_time;
	/// <summary>
	/// Only remote views create delta_time, so only they collect lag samples; they also register
	/// with ColosseumDataManager once it exists.
	/// </summary>
	public void Awake()
	{
		if (PhotonNetwork.connected)
		{
			if (!photonView.isMine)
			{
				StartCoroutine(setInstance());
				delta_time = new List<double>();
			}
		}

		gameObject.name += photonView.viewID;

	}

	IEnumerator setInstance()
	{
		while (ColosseumDataManager.instance == null)
			yield return 0;

		yield return StartCoroutine(ColosseumDataManager.instance.SetOppositeSide(this));
	}


	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (traffic == null)
			return;

		if (stream.isWriting)
		{
			traffic.time_stamp = info.timestamp;

			// State 3 is in_battle and 4 is is_lose; a lose_time of zero means no loss has been
			// latched yet.
			if (traffic.hp_real <= 0 && traffic.state == 3 && traffic.lose_time == 0)
			{
				traffic.state = 4;
				traffic.lose_time = traffic.time_stamp;
				traffic.lose_Hp = traffic.hp_real;
			}
			// lose_Hp starts at 10, so hp is clamped only after a loss has been latched.
			if (traffic.lose_Hp <= 1)
				traffic.hp_real = traffic.lose_Hp;

			var t = traffic.getHash();
			t.Add("rcv_time", rcv_time);
			stream.SendNext(t);
		}
		else
		{
			Hashtable t = (Hashtable)stream.ReceiveNext();
			traffic.fromHash(t);
			_no_traffic_time = 0;

			if (traffic.state == 4 && traffic.lose_time == 0)
			{
				traffic.lose_time = traffic.time_stamp;
			}

			// Hands the peer's stamp to the sending transceiver, which sends it back as rcv_time.
			if (sendTrndciever != null)
				sendTrndciever.rcv_time = traffic.time_stamp;
			if (delta_time != null && t.ContainsKey("rcv_time"))
			{
				delta_time.Add(info.timestamp - (double)t["rcv_time"]);
				// Keeps at most 120 samples, dropping the oldest first.
				if (delta_time.Count > 120)
					delta_time.RemoveAt(0);
			}
		}
	}
	void Update()
	{
		_no_traffic_time += Time.deltaTime;
		if (delta_time == null || delta_time.Count < 30)
			return;
		double sum = 0;
		foreach (double d in delta_time)
			sum += d;
		_time_rag_av = (float)(sum / delta_time.Count);
	}
}
