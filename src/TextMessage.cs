/*
 * Loads pipe-separated id/text lines from two TextAssets into one id-to-text dictionary, swapping
 * colour names for colour codes as it goes, and serves lookups by id or by text. The first
 * instance to wake becomes the shared Instance and later copies destroy their GameObject, so load
 * must run on that instance before getMessage returns anything but an empty string. castCtrlCode
 * then fills numbered %CTRLnn% placeholders in fetched texts, and castColorCode and getColorCode
 * resolve colour names outside of loading.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 「テェキスト(Message)管理クラス」(Singleton)
/// </summary>
public class TextMessage : MonoBehaviour
{
    /// <summary>
    /// 「名前-色の対の定義」構造体
    /// </summary>
    [System.Serializable]
    public class ColorCodePair
    {
        public string name;             //名前.
        public string code;             //色コード.
    };
    /// <summary>
    /// load, getColorCode and castColorCode all iterate this array, so it has to hold entries, or
    /// at least be an empty array, before any of them runs.
    /// </summary>
    public ColorCodePair[] colorCodePairs=null; //名前-色の対の配列.

    //----------------------------------------
    // 定義群.
    //----------------------------------------
    static public TextMessage Instance { get { return instance_; } }

    /// <summary>
    /// メッセージID (getMessage). Ids that screens also pass as literals keep those numbers;
    /// 4308-4311, 4110, 4462, 4463 and 40057-40059 are free ids given to texts no literal names.
    /// </summary>
    public enum eID
    {
        eID_menu_common_yes                     = 1,        // はい
        eID_menu_common_no                      = 2,        // いいえ
        eID_menu_common_ok                      = 28,       // OK
        common_error_return                     = 1328,     // エラー時の戻るボタン
        shop_limit_01                           = 2700,     // 購入上限 (%CTRL01% → %CTRL02%)
        EVENT_NAME_00                           = 4110,     // 鉱山イベント名 (+ ev_type 1..4)
        eID_menu_mix_1000                       = 4308,     // クレーン合成 サブウィンドウ
        eID_menu_craneSelect_title              = 4309,
        eID_menu_mix_title                      = 4310,
        eID_menu_material_title                 = 4311,
        CRANE_DETAIL_01                         = 4357,     // タイプ: %CTRL01% / %CTRL02%
        CRANE_TYPE_01                           = 4360,     // クレーン種類名 (+ crane_type)
        CRANE_ARM_TYPE_01                       = 4370,     // アーム種類名 (+ crane_arm_type)
        PLAM_UP_02                              = 4455,     // +%CTRL01%
        PLAM_UP_MAX                             = 4459,     // MAX
        CRANE_MIX_01                            = 4462,     // 合成演出 終了
        CRANE_MIX_02                            = 4463,     // 合成演出 開始
        exchange_Success                        = 5041,     // 交換完了
        exchange_0                              = 6006,     // コアストーン不足
        eID_monster_being_skill_acquired_coment = 40000,    // 詳細表示中のスクリーンインフォ
        eID_menu_craneSelect_info               = 40057,
        eID_menu_mix_info                       = 40058,
        eID_menu_material_info                  = 40059,
    }

    /// <summary>
    /// 制御文字の番号 (castCtrlCode の index: %CTRL01%, %CTRL02%)
    /// </summary>
    public enum CastCtrlCodeDefine
    {
        MY_NUM      = 1,
        OTHER_NUM_1 = 2,
    }

    //----------------------------------------
    // 変数群.
    //----------------------------------------
    private static TextMessage instance_ = null;
    /// <summary>
    /// Keyed by message id; any line loaded later with the same id replaces the earlier text.
    /// </summary>
    private Dictionary<int, string> msgDic_ = new Dictionary<int, string>();

    static private string CTRL_CODE = "CTRL";  //制御文字を検索するために使用.

    //----------------------------------------
    // 関数群.
    //----------------------------------------
    void Awake()
    {
        if (instance_ == null)
        {
            // The first instance to wake is the one every Instance caller shares.
            instance_ = this;
        }
        else
        {
            // Destroys the whole GameObject of a duplicate, not only this component, so the live
            // instance keeps its loaded texts.
            Object.Destroy(this.gameObject);
            return;
        }
    }

    void OnDestroy()
    {
        // Only the registered instance clears the static, so destroying a duplicate leaves the
        // live one reachable.
        if (instance_ == this)
        {
            instance_ = null;
        }
    }

    /// <summary>
    /// メッセージ取得
    /// </summary>
    /// <returns></returns>
    public string getMessage(int messageID)
    {
        if (msgDic_.ContainsKey(messageID))
        {
            return msgDic_[messageID];
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 制御文字をキャスト
    /// </summary>
    /// <returns></returns>
    public string castCtrlCode(string src, int index, string message)
    {
        // Without this check, Replace would return the text unchanged anyway; the early return
        // just skips building the placeholder twice.
        if (isCtrlCode(src, index) == false) { return src; }

        string ctrlCode = getCtrlCode(index);
        // Replace swaps every occurrence of the placeholder, not only the first.
        string dst = src.Replace(ctrlCode, message);

        return dst;
    }

    /// <summary>
    /// 制御文字チェック
    /// </summary>
    /// <returns></returns>
    public bool isCtrlCode(string src, int index)
    {
        return (src.IndexOf(getCtrlCode(index)) > -1 ? true : false);
    }

    /// <summary>
    /// 制御文字の文字列を取得
    /// </summary>
    private string getCtrlCode(int index)
    {
        // D2 pads the index to at least two digits: 1 gives "%CTRL01%", 12 gives "%CTRL12%" and
        // 100 gives "%CTRL100%".
        string code = "%" + CTRL_CODE + index.ToString("D2") + "%";
        return code;
    }

    /// <summary>
    /// メッセージに対応するIDを取得
    /// </summary>
    /// <returns></returns>
    public int getMessageID(string message)
    {
        // Linear scan over all entries. If several ids share the same text, which id is returned
        // depends on the dictionary's enumeration order, and -1 means no match.
        foreach (int key in msgDic_.Keys)
        {
            if (msgDic_[key] != message) { continue; }
            return key;
        }
        return -1;
    }

    /// <summary>
    /// 存在するIDかチェック
    /// </summary>
    public bool isExistMessageID(int messageID)
    {
        return msgDic_.ContainsKey(messageID);
    }

    /// <summary>
    /// Load
    /// </summary>
    public void load()
    {
        TextAsset msgTxt = Resources.Load<TextAsset>("ParameterLocal/Message_InApp_J");
        load(msgTxt.text);
        // Loaded second, so a server line reuses an id from the in-app file and overwrites its
        // text.
        msgTxt = Resources.Load<TextAsset>("_Outside/Text/Parameter/Message_Server_J");
        load(msgTxt.text);
    }

    /// <summary>
    /// Load
    /// </summary>
    public void load(string text)
    {
        // とりあえず改行区切りでラインを取得し、"|"で分割して文言リストに格納
        string[] lines = text.Split('\n');
        foreach (string line in lines)
        {
            // Lines with no pipe, including blank ones, give a single field and are skipped. The
            // first field must parse as an int, or Int32.Parse throws and stops the load.
            string[] words = line.Split('|');
            if (words.Length < 2) { continue; }

            // 最初の単語は「番号」、2つ目の単語は文言
            // メッセージID
            int id = System.Int32.Parse(words[0].Trim());
            // メッセージ
            string message = words[1];

            // 2つ目以降の単語は改行で連結する
            if (2 < words.Length)
            {
                // Extra pipe fields become extra lines: "7|A|B|C" gives "A\nB\nC".
                for (int index = 2; index < words.Length; ++index)
                {
                    message += "\n";
                    message += words[index];
                }
            }

            // メッセージから最後尾の"\n"は排除しておく
            message = removeNewLine(message);
            // 最後の1文字を取り除く
            message = message.Substring(0, (message.Length - 1));
            // 色指定を一括置換
            foreach (ColorCodePair colorCodePair in colorCodePairs)
            {
                // 変換対象の文言がなければスキップ
                if (message.Contains(colorCodePair.name) == false) { continue; }

                // 色指定対象の文言は一括変換
                message = message.Replace(colorCodePair.name, colorCodePair.code);
            }

            // Indexer assignment rather than Add, so a repeated id overwrites instead of throwing.
            msgDic_[id] = message;
        }
    }

    /// <summary>
    /// 改行取り除き
    /// </summary>
    private string removeNewLine(string message)
    {
        string result = message;
        // Removes at most one "\n" and only when it is the final character; "A\n" becomes "A",
        // while "A\nB" is left as it is.
        int LastIndex = result.LastIndexOf("\n");

        if (LastIndex != -1 && result.Length - 1 == LastIndex)
        {
            result = result.Remove(LastIndex, 1);
        }

        return result;
    }

    /// <summary>
    /// 指定したメッセージIDを保持しているかを返却
    /// </summary>
    /// <param name="messageID"></param>
    /// <returns></returns>
    public bool Contains(int messageID)
    {
        if (msgDic_.ContainsKey(messageID) == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 色指定の代わりをする文言から該当する色コードを取得
    /// 
    /// 戻り値がstring.Emptyなら該当なし
    /// </summary>
    /// <param name="colorName"></param>
    /// <returns></returns>
    public string getColorCode (string colorName)
    {
        // Returns the code of the first pair whose name matches exactly, so with duplicate names
        // the earlier array entry wins.
        foreach (ColorCodePair colorCodePair in colorCodePairs)
        {
            // 名前が一致しない場合はスキップ
            if (colorCodePair.name != colorName) { continue; }

            // 一致したら色コードを返却
            return colorCodePair.code;
        }

        return string.Empty;
    }

    /// <summary>
    /// 色名称のキャスト
    /// 
    /// 見つからなかった場合はsrcを返却
    /// </summary>
    /// <param name="src"></param>
    /// <returns></returns>
    public string castColorCode (string src)
    {
        // Unlike load, this stops after the first pair whose name occurs in src. "red blue" with
        // pairs red and blue replaces only red, though every occurrence of it.
        foreach (ColorCodePair colorCodePair in colorCodePairs)
        {
            if (src.Contains(colorCodePair.name) == false) { continue; }
            return src.Replace(colorCodePair.name, colorCodePair.code);
        }

        return src;
    }
}
