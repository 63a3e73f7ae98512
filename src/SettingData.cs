/*
 * Holds the client setting rows from a JSON text resource and answers key lookups over them. load
 * must run before any lookup finds a row: it deserializes the file with MiniJSON, replaces the
 * static row list and resets the four cached values. Each lookup scans the rows in order and
 * returns the first whose key matches, or a fallback.
 */
using System.Collections;
using MiniJSON;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using UnityEngine;

public class SettingData {
    /// <summary>
    /// Read lazily: a missing key makes getFloat return -1, which fails the &gt; 0 test and yields
    /// 0.5; a stored 0 or negative value also falls back to 0.5.
    /// </summary>
    static float _CRANE_POWERUP_WAIT_DELAY = 0;
    public static float CRANE_POWERUP_WAIT_DELAY {
        get {
            if (_CRANE_POWERUP_WAIT_DELAY <= 0) {
                _CRANE_POWERUP_WAIT_DELAY = SettingData.getFloat("crane_powerup_wait_delay");
            }

            if (_CRANE_POWERUP_WAIT_DELAY <= 0) {
                _CRANE_POWERUP_WAIT_DELAY = 0.5f;
            }

            return _CRANE_POWERUP_WAIT_DELAY;
        }
    }

    /// <summary>
    /// Stored as an int but exposed as a float; a missing key (-1) or a non-positive value gives
    /// 60.
    /// </summary>
    static int _MATCHING_WAIT = 0;
    public static float MATCHING_WAIT {
        get {
            if (_MATCHING_WAIT <= 0) {
                _MATCHING_WAIT = SettingData.getInt("time_photon_matching");
            }

            if (_MATCHING_WAIT <= 0) {
                _MATCHING_WAIT = 60;
            }

            return _MATCHING_WAIT;
        }
    }

    /// <summary>
    /// No default here: Max clamps a missing key's -1 to 0, and because 0 fails the cache test,
    /// each access scans the rows again.
    /// </summary>
    static float _GROUPBATTLE_HEAL_SCORE_RATE = 0f;
    public static float GROUPBATTLE_HEAL_SCORE_RATE {
        get {
            if (_GROUPBATTLE_HEAL_SCORE_RATE <= 0f) {
                _GROUPBATTLE_HEAL_SCORE_RATE = Mathf.Max(0f, SettingData.getFloat("groupbattle_heal_score_rate"));
            }

            return _GROUPBATTLE_HEAL_SCORE_RATE;
        }
    }

    /// <summary>
    /// Missing or non-positive values fall back to 4000.
    /// </summary>
    static int UNIT_ATTACK_GAUGE_SCALE_MAX_POWER_ = 0;
    public static float UNIT_ATTACK_GAUGE_SCALE_MAX_POWER {
        get {
            if (UNIT_ATTACK_GAUGE_SCALE_MAX_POWER_ <= 0) {
                UNIT_ATTACK_GAUGE_SCALE_MAX_POWER_ = SettingData.getInt("unit_attack_gauge_scale_max_power");
            }

            if (UNIT_ATTACK_GAUGE_SCALE_MAX_POWER_ <= 0) {
                UNIT_ATTACK_GAUGE_SCALE_MAX_POWER_ = 4000;
            }
            
            return UNIT_ATTACK_GAUGE_SCALE_MAX_POWER_;
        }
    }

    static IList _setting_data = null;

    /// <summary>
    /// The matched val is cast to string and parsed with int.Parse, so a non-numeric value throws;
    /// a missing key or an unloaded list returns -1.
    /// </summary>
    public static int getInt(string key) {
        if (_setting_data != null) {
            foreach (IDictionary row in _setting_data) {
                if((string)row["key"] == key) {
                    return int.Parse((string)row["val"]);
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns -1 when the key is missing; float.Parse uses the invariant culture, so the decimal
    /// separator is a dot.
    /// </summary>
    public static float getFloat(string key) {
        if (_setting_data != null) {
            foreach (IDictionary row in _setting_data) {
                if ((string)row["key"] == key) {
                    return float.Parse((string)row["val"], CultureInfo.InvariantCulture);
                }
            }
        }
        return -1;
    }

    public static string getString(string key) {
        if (_setting_data != null) {
            foreach (IDictionary row in _setting_data) {
                if ((string)row["key"] == key) {
                    return (string)row["val"];
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// The stored object is cast with no conversion, so for value types T must be its exact runtime
    /// type; a missing key gives default(T).
    /// </summary>
    public static T getValue<T>(string key) {
        if (_setting_data != null) {
            foreach (IDictionary row in _setting_data) {
                if ((string)row["key"] == key) {
                    return (T)row["val"];
                }
            }
        }
        return default(T);
    }

    public static IEnumerator load() {
        string text = string.Empty;
        yield return Loader.Instance.load<TextResource>("_Outside/Text/Parameter/client_avairable_setting", (TextResource t) => {
            text = t.text;
        });
        // Read before the list is replaced, so the log shows the previous value, or -1 on the
        // first load.
        var old_comb = getInt("combonum_to_get_ticket");

        IDictionary dic = (IDictionary)Json.Deserialize(text);
        _setting_data = (IList)dic["client_avairable_setting"];
        Debug.Log(old_comb + " to " + getInt("combonum_to_get_ticket"));

        // Zeroing the caches makes each property fetch its key from the new rows on next access.
        _MATCHING_WAIT = 0;
        _GROUPBATTLE_HEAL_SCORE_RATE = 0f;
        _CRANE_POWERUP_WAIT_DELAY = 0f;
        UNIT_ATTACK_GAUGE_SCALE_MAX_POWER_ = 0;

        yield break;
    }
}
