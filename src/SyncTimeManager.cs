/*
 * Provides named timers that callers poll to learn when a fixed-length interval has rolled over.
 * restartTime starts a timer at the current Time.time, Update advances each timer's elapsed time
 * every frame, and isChanged compares the current interval index with the one last acknowledged.
 * The instance is created on demand on the object named PartManager, and Awake removes any extra
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class SyncTimeManager : MonoBehaviour {

    static SyncTimeManager _instance;
    static public SyncTimeManager instance {
        get {
            if (_instance == null) {
                _instance = GameObject.Find("PartManager").AddComponent<SyncTimeManager>();
            }
            return _instance;
        }
        private set { }
    }

    public enum eTime {
        Icon_data_update,
        Max,
    }

    Dictionary<eTime, TimeThread> _time_list = new Dictionary<eTime, TimeThread>();

    private class TimeThread {
        public float _start_time;
        public float _division_time;
        public float _current_time;
        public float _old_time;
        public bool _checked;
    }


	// Use this for initialization
	void Awake () {
        if (_instance == null)
        {
            _instance = this;
           
        }
        else
        {
            Destroy(this);
         
            return;
        }
  	}

    public void restartTime(eTime time_as, float division_time = 2.0f) {
        TimeThread time = new TimeThread();
        time._start_time = Time.time;
        time._division_time = division_time;
        time._current_time = 0.0f;

        if (!_time_list.ContainsKey(time_as)) {
            _time_list.Add(time_as,time);
        } else {
            _time_list[time_as] = time;
        }
    }
	
	// Update is called once per frame
	void Update () {
        float now_time = Time.time;
        foreach (TimeThread time in _time_list.Values) {
            if(time._checked) {
                // The acknowledged time moves forward only after a frame in which isChanged
                // reported a change, so every caller that polls in that frame sees the same
                // change.
                time._old_time = time._current_time;
            }
            time._current_time = now_time - time._start_time;
            time._checked = false;
        }
	}

    public int isChanged(eTime time_as) {
         if (!_time_list.ContainsKey(time_as)) {
            return -1;
         }

        TimeThread time = _time_list[time_as];
        // Returns -1 for an unknown timer or when nothing changed. With a 2 s division, an old
        // time of 3.9 s and a current time of 4.1 s give indices 1 and 2, so 2 is returned.
        int old_div = (int)(time._old_time / time._division_time);
        int div = (int)(time._current_time / time._division_time);
        if (old_div != div) {
            time._checked = true;
            return div;
        } else {
            return -1;
        }
    }
}
