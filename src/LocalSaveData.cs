/*
 * Holds the player's device-local state as one shared instance, which is written to save.xml and
 * read back from it through SaveLoad. Many fields are lists of ids the player has already seen,
 * pressed or got, and these decide what counts as new. Each check method tests membership. Each
 * add method appends only a missing id and then saves unless told not to, so ids never repeat and
 * nothing is saved when nothing changed. Loading reads the file into the shared instance, pushes
 * the stored volumes to Sound and stamps the bundled app version. Other fields hold purchase
 * records, tutorial progress, a pending Photon room and option flags.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// ゲーム内ローカル情報を保持するセーブシステム
/// 
/// ローカルセーブ情報は、端末内部に保存するもの
/// </summary>
public class LocalSaveData {
    /// <summary>
    /// One purchased product as recorded by saveShopItem. product_id is the key that receipts are
    /// matched against, and at most one item is kept per id.
    /// </summary>
    public class ShopItem {
        public string product_id;
        public int num;
        public int bonus_num;
        public int price;
        public int artLtv;
    }

    // インスタンス.
    private static LocalSaveData instance_ = new LocalSaveData();

    /// <summary>
    /// Returns whatever instance_ holds now, so a reference taken before load or CreateInstance
    /// still points at the older object.
    /// </summary>
    public static LocalSaveData Instance {
        get {
            return instance_;
        } 
    }

    /// <summary>
    /// Set by load to the text of the bundled version resource.
    /// </summary>
    public string appVersion_ = string.Empty;
    public bool bTermsAgreed_;
    public string uuid_;
    public string auid_;
    public bool inherited_flag_unit_book;                   // 引き継ぎ済みフラグ.
    public bool inherited_flag_crane_book;                  // 引き継ぎ済みフラグ.
    public string userName_ = string.Empty;
    public PreBattleSaveData pre_battle_;
    public BattleSaveData battle_;
    public string battle_api_retry_key = string.Empty;
    public int seenInformationDay_;
    public int lastSelectTeamIdx_;
    public int lastSelectCranePresetIdx_;
    public int no_checked_friend_num_;
    public int no_checked_approval_friend_num;			// 同意が必要なフレンド招待の未確認件数
    /// <summary>
    /// Checked lists hold ids the player has opened and got lists hold ids acquired. The check
    /// methods report an id as new while it is absent from its list.
    /// </summary>
    public List<int> checkedMissionIdList_ = new List<int>();
    public List<int> checkedCraneIdList_ = new List<int>();
    public List<int> checkedUnitIdList_ = new List<int>();
    public List<int> gotUnitIdList_ = new List<int>();
    public List<int> checkedUnitBookMasterIdList_ = new List<int>();       // 確認済みユニット図鑑の親ユニットIDリスト.			
    public List<int> gotCraneIdList_ = new List<int>();
    public List<int> checkedCraneBookMasterIdList_ = new List<int>();      // 確認済みクレーン図鑑の親クレーンIDリスト.
    public List<int>  checkedAreaIdList = new List<int>(){1,2}; //(デフォルトでIDが1と2のエリアは解放されているため)
    public List<int>  checkerDungeonIdList = new List<int>(){1};//(デフォルトでIDが1のダンジョンは解放されているため)
    public List<int> mineIdNotNewList_ = new List<int>();
    /// <summary>
    /// Restored into Sound on load and refreshed by saveOptionSoundVolume. A value of 1 is the
    /// default.
    /// </summary>
    public float masterBgmVolume_ = 1;
    public float masterSeVolume_ = 1;
    /// <summary>
    /// photon_room_id holds the room name parsed as a number by savePhotonRoomName, and 0 means no
    /// room is pending.
    /// </summary>
    public int photon_room_id;
    public int photon_battle_result_type;
    /// <summary>
    /// Stays -1 until UpdateTutorialPlayed stores a step.
    /// </summary>
    public int updateTutorialId_ = -1;
    public List<int> closeTips_ = new List<int>();
    public string lastPaymentId_ = string.Empty;
    public bool disp_element_relations_flag = true;                    // 画面左上の属性相関図を表示するかどうかのフラグ.
    public List<ShopItem> shopItemList_ = new List<ShopItem>(); // 購入商品リスト.
    public List<int> seenEventInfoList_ = new List<int>();     // インフォボタンを確認したアイテムリスト.
    public List<int> pressHomeBannerList_ = new List<int>();   // ホーム画面のバナーを反応したアイテムリスト.
    public CraneCtrlOption craneCtrlOption_ = new CraneCtrlOption();          // クレーンのコントローラ設定.
    public List<int> checkedBattleInfomationIdList_ = new List<int>();         // バトル前のお知らせを確認済みのリスト.
    public List<int> checkedOpenColosseumEvIdList_ = new List<int>();
    public List<int> checkedTotalizationColosseumEvIdList_ = new List<int>();
    public List<int> checkedResultColosseumEvIdList_ = new List<int>();
    public List<int> checkedOutsideOfPeriodRankingMenuColosseumEvIdList_ = new List<int>();
	public List<int> m_colosseum_ev_ids_cannot_join_by_userrank = new List<int>();
    public List<int> seenRankingBannerColosseumEvIdWebViewList_ = new List<int>();
    public List<int> pressNewRankingBannerColosseumEvIdList_ = new List<int>();
    public bool seeniOSNoahAdIDAttentionDialog_;                     // CPAで使用するiOSのNoah-ADIDのアプリ利用手順ダイアログを確認済みのフラグ.
    public bool isVer1_4_0_RebuiltMonsterBook_;                     // Ver1.4.0ですでにローカルセーブのユニット図鑑がリビルドされているかどうかのフラグ
    public bool isVer1_4_0_RebuiltCraneBook_;                       // Ver1.4.0でクレーン図鑑の再構成が完了しているかどうかのフラグ


    /// <summary>
    /// ローカルセーブのロード.
    /// </summary>
    public void load() {
        SaveLoad.load<LocalSaveData>("save.xml", ref instance_, true);        // staticメソッドで参照になってるので、代入しちゃだめよ.

        // 保存されているオプションを反映.
        Sound.Instance.setBgmMasterVolume(instance_.masterBgmVolume_);
        Sound.Instance.setSeMasterVolume(instance_.masterSeVolume_);

        // The bundled version text is read on every load, and appVersion_ ends equal to it whether
        // or not a version was stored.
        TextAsset version = Resources.Load("ParameterLocal/version", typeof(TextAsset)) as TextAsset;
        if (string.IsNullOrEmpty(instance_.appVersion_)) {
            instance_.appVersion_ = version.text;
        } else {
            // appVersionはバージョンが上がっていたらセットし直す
            if (instance_.appVersion_ != version.text) {
                instance_.appVersion_ = version.text;
            }
        }
    }

    /// <summary>
    /// ローカルセーブの保存.
    /// </summary>
    public void save() {
        // Writes the shared instance rather than this, so calling save on an older reference still
        // stores the current data.
        SaveLoad.save<LocalSaveData>("save.xml", instance_, true);
    }

    /// <summary>
    /// ローカルセーブの削除.
    /// </summary>
    public void delete() {
        SaveLoad.delete("save.xml", true);
    }
    /// <summary>
    /// 新規インスタンスの作成.
    /// </summary>
    public static void CreateInstance() {
        // Replaces the shared instance with defaults, such as checked area ids 1 and 2, dungeon id
        // 1 and full volumes. Nothing is written until save is called.
        instance_ = new LocalSaveData();
    }

    /// <summary>
    /// 利用規約に同意しているか.
    /// </summary>
    /// <returns>The terms agreed.</returns>
    public bool isTermsAgreed() {
        return bTermsAgreed_;
    }

    /// <summary>
    /// 利用規約に同意する.
    /// </summary>
    public void setTermsAgreed() {
        bTermsAgreed_ = true;
    }

    /// <summary>
    /// 未チェックのクレーンIdかどうか.
    /// </summary>
    /// <returns><c>true</c>, if new crane identifier was checked, <c>false</c> otherwise.</returns>
    /// <param name="craneId">クレーンId.</param>
    public bool checkNewCraneId(int craneId) {
        // True when the id is absent from the checked list, so an empty list makes every crane
        // new.
        return !checkedCraneIdList_.Contains(craneId);
    }
    
    // ユニットIDが未確認かどうか.
    public bool checkNewUnitId(int unitId) {
        return !checkedUnitIdList_.Contains(unitId);
    }

    // モンスター図鑑ユニット一覧表示する親ユニットのIDを確認済みかどうか.
    public bool checkMonsterBookNewUnitMasterId(int masterId) {
        return !checkedUnitBookMasterIdList_.Contains(masterId);
    }

    // クレーン図鑑クレーン一覧表示する親クレーンのIDを確認済みかどうか.
    public bool checkCraneBookNewCraneMasterId(int masterId) {
        return !checkedCraneBookMasterIdList_.Contains(masterId);
    }
    /// <summary>
    /// アカウントHOME画面に表示する新ユニットの数.
    /// </summary>
    /// <returns>The new unit number.</returns>
    public int getNewUnitNum(){
        int cnt = 0;
        
        // Counts the server-held units whose id is not in checkedUnitIdList_. For example, 5 units
        // with 3 of them checked gives 2.
        foreach(Param.UserUnit userUnit in GetServer_UserUnitMng.GetUserUnit()) {
            if(this.checkedUnitIdList_.Contains(userUnit.id) == false) {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// アカウントHOME画面に表示する新クレーンの数.
    /// </summary>
    /// <returns>The new crane number.</returns>
    public int getNewCraneNum() {
        int cnt = 0;

        // Works like getNewUnitNum, using the user cranes and checkedCraneIdList_.
        foreach(Param.UserCrane userCrane in GetServer_UserCraneMng.GetUserCrane()) {
            if(this.checkedCraneIdList_.Contains(userCrane.id) == false) {
                cnt++;
            }
        }
        return cnt;
    }
    
    /// <summary>
    /// ローカルセーブ情報の更新(未確認ユニットId用).
    /// </summary>
    /// <param name="unitId">ユニットId.</param>
    /// <param name="isSave">TRUE=>情報を更新した後、強制セーブを行う.</param>
    public void updateCheckedUnitIdAdd(int unitId, bool isSave = true) {
        // Only a newly added id leads to a save. Passing false lets a caller add several ids and
        // then save once.
        if(!checkedUnitIdList_.Contains(unitId)) {
            checkedUnitIdList_.Add(unitId);
            if(isSave) {
                save();
            }
        }
    }
    
    /// <summary>
    /// ローカルセーブ情報の更新(未確認クレーンId用).
    /// </summary>
    /// <param name="craneId">クレーンId.</param>
    /// <param name="isSave">TRUE=>情報を更新した後、強制セーブを行う.</param>
    public void updateCheckedCraneIdAdd(int craneId, bool isSave = true) {
        if(!checkedCraneIdList_.Contains(craneId)) {
            checkedCraneIdList_.Add(craneId);
            if(isSave) {
                save();
            }
        }
    }

    /// <summary>
    /// ローカルセーブ情報の更新(未確認モンスター図鑑ユニット親ユニットId用).
    /// </summary>
    /// <param name="masterId">ユニットId.</param>
    public void updateCheckedMonsterBoolMasterId(int masterId) {
        // Saves after every new id, unlike the unit and crane variants, which take a flag.
        if(!checkedUnitBookMasterIdList_.Contains(masterId)) {
            checkedUnitBookMasterIdList_.Add(masterId);
            save();
        }
    }
    
    /// <summary>
    /// ローカルセーブ情報の更新(未確認クレーン図鑑クレーン親クレーンId).
    /// </summary>
    /// <param name="masterId">クレーンId.</param>
    public void updateCheckedCraneBookMasterId(int masterId) {
        if(!checkedCraneBookMasterIdList_.Contains(masterId)) {
            checkedCraneBookMasterIdList_.Add(masterId);
            save();
        }
    }

    /// <summary>
    /// ソートボタンに表示「New」するかどうかユニットIdのリストに追加.
    /// </summary>
    /// <param name="masterUnitId">ユニットId.</param>
    /// <param name="bSave">動作後に セーブ を行うかどうか.</param>
    public void addGotUnitId(int masterUnitId, bool bSave = true) {
        // An id already in gotUnitIdList_ returns early, so there is neither a duplicate nor a
        // save.
        if(isGotUnit(masterUnitId)) {
            return;
        }
        
        this.gotUnitIdList_.Add( masterUnitId );
        if(bSave) {
            save();
        }	
    }

    /// <summary>
    /// クレーン一覧「New」する(図鑑登録)かどうかクレーンIdをリストに追加.
    /// </summary>
    /// <param name="masterCraneId">クレーンId.</param>
    /// <param name="bSave">動作後に セーブ を行うかどうか.</param>
    public void addGotCraneId(int masterCraneId, bool bSave = true) {
        // Same rule as addGotUnitId, applied to gotCraneIdList_.
        if(isGotCrane(masterCraneId)) {
            return;
        }
        
        this.gotCraneIdList_.Add( masterCraneId );
        if(bSave) {
            save();
        }	
    }






    /// <summary>
    /// ユニットIdがリストに追加されてるかどうか.
    /// </summary>
    /// <param name="masterUnitId">ユニットId.</param>
    public bool isGotUnit(int masterUnitId) {
        return this.gotUnitIdList_.Contains(masterUnitId);
    }

    public bool isGotCrane(int masterCraneId) {     // クレーンマスタ情報からクレーンIdが、このクレーンId補完リストに含まれるかどうか.
        return this.gotCraneIdList_.Contains(masterCraneId);
    }

    /// <summary>
    /// ローカルセーブ情報の更新(サウンド音量オプション用).
    /// </summary>
    public void saveOptionSoundVolume() {
        // Copies the current Sound master volumes into the fields before saving, so load can
        // restore them later.
        masterBgmVolume_ = Sound.Instance.getBgmMasterVolume();
        masterSeVolume_ = Sound.Instance.getSeMasterVolume();

        // セーブ.
        save();
    }

    /// <summary>
    /// サーバからのAPIレスポンスでチュートリアルの更新Idをローカルに保存する.
    /// </summary>
    /// <param name="step">Step.</param>
    public void UpdateTutorialPlayed(int step) {
        // Overwrites any earlier step and saves at once.
        updateTutorialId_ = step;

        // セーブしとく.
        save();		
    }

    /// <summary>
    /// ローカルに記録しているチュートリアルの更新Idを取得する.
    /// </summary>
    /// <returns>チュートリアル更新Id.</returns>
    public int GetUpdateTutorialId() {
        return updateTutorialId_;
    }

    /// <summary>
    /// 購入した商品情報を記録.
    /// </summary>
    /// <param name="shopBuyDatas">Shop buy datas.</param>
    public void saveShopItem(Param.ShopBuyData[] shopBuyDatas) {
        // A null array is ignored and nothing is saved. Null entries inside the array are skipped.
        if(shopBuyDatas == null) {
            return;
        }

        foreach(Param.ShopBuyData buyData in shopBuyDatas) {
            if(buyData == null) {
                continue;
            }

            bool isSetData = false;
            // Matches on product_id and overwrites that item's fields, so buying the same product
            // again replaces its numbers instead of adding a second entry.
            foreach(ShopItem item in shopItemList_)	{
                if(item.product_id == buyData.product_id) {
                    item.num = buyData.num;
                    item.bonus_num = buyData.bonus_corestone_num;
                    item.price = buyData.price;
                    item.artLtv = buyData.art_collation_id;

                    isSetData = true;
                    break;
                }
            }

            // Only a product id that is not yet recorded is appended.
            if(!isSetData) {
                ShopItem item = new ShopItem();
                item.product_id = buyData.product_id;
                item.num = buyData.num;
                item.bonus_num = buyData.bonus_corestone_num;
                item.price = buyData.price;
                item.artLtv = buyData.art_collation_id;

                shopItemList_.Add(item);
            }
        }

        // ローカルセーブ.
        save();
    }
    
    /// <summary>
    /// receiptから該当商品のテキストを取得.
    /// </summary>
    /// <returns>The shop item text.</returns>
    public string getShopItemText(string receipt) {
        TextMessage textMessage = TextMessage.Instance;
        // Starts from message 1510 and adds one line for the first recorded product whose id
        // followed by a double quote appears in the receipt. The quote stops an id from matching a
        // longer one: for example, gem1 plus a quote is not found inside gem10 plus a quote.
        string mess = textMessage.getMessage(1510);
            
        foreach(ShopItem item in shopItemList_)	{
            if(receipt.Contains(item.product_id + "\"")) {
                // With a bonus, message 1513 gets the count at control code 1 and the bonus at
                // control code 2. Otherwise message 1512 gets only the count.
                if(item.bonus_num > 0) {
                    mess += "\n" + textMessage.castCtrlCode(textMessage.castCtrlCode(textMessage.getMessage(1513), 1, item.num.ToString()), 2, item.bonus_num.ToString());
                }
                else {
                    mess += "\n" + textMessage.castCtrlCode(textMessage.getMessage(1512), 1, item.num.ToString());
                }
                break;
            }
        }

        return mess;
    }
    
    /// <summary>
    /// receiptから該当商品の値段とartLtvを取得.
    /// </summary>
    /// <param name="receipt">Receipt.</param>
    /// <param name="price">Price.</param>
    /// <param name="artLtv">Art ltv.</param>
    public void getShopItemPriceAndArtLtv(string receipt, out int price, out int artLtv) {
        // Uses the same receipt match as getShopItemText. With no match, both outputs are 0.
        foreach(ShopItem item in shopItemList_)	{
            if(receipt.Contains(item.product_id + "\"")) {
                price = item.price;
                artLtv = item.artLtv;
                return;
            }
        }

        price = 0;
        artLtv = 0;
    }
    
    // 見たインフォIDリストにセット.
    public void addSeenEventInfo(int id) {
        // An id already seen returns without saving.
        if(checkSeenEventInfo(id)) {
            return;
        }
        
        seenEventInfoList_.Add(id);
        save();
    }

    // 見たインフォIDリストから探す.
    public bool checkSeenEventInfo(int id) {
        return seenEventInfoList_.Contains(id);
    }
    
    // ホーム画面のHomeBanner押したリストにセットする.
    public void addPressHomeBanner(int id) {
        if(checkPressHomeBanner(id)) {
            return;
        }
        
        pressHomeBannerList_.Add(id);
        save();
    }

    // ホーム画面のHomeBanner押したリストからId探す.
    public bool checkPressHomeBanner(int id) {
        return pressHomeBannerList_.Contains(id);
    }

    public bool checkSeenBattleInfomation(int id) {
        return checkedBattleInfomationIdList_.Contains(id);
    }

    public void addSeenBattleInfomation(int id) {
        if(checkSeenBattleInfomation(id)) {
            return;
        }

        checkedBattleInfomationIdList_.Add(id);
        save();
    }
    
    public bool checkSeenOpenColosseumEvId (int colosseum_ev_id) {
        return checkedOpenColosseumEvIdList_.Contains (colosseum_ev_id);
    }

    public void addSeenOpenColosseumEvId (int colosseum_ev_id) {
        if(checkSeenOpenColosseumEvId(colosseum_ev_id)) {
            return;
        }
        
        checkedOpenColosseumEvIdList_.Add(colosseum_ev_id);
        save();
    }
    public bool checkSeenTotalizationColosseumEvId (int colosseum_ev_id) {
        return checkedTotalizationColosseumEvIdList_.Contains (colosseum_ev_id);
    }
    
    public void addSeenTotalizationColosseumEvId (int colosseum_ev_id) {
        if(checkSeenTotalizationColosseumEvId(colosseum_ev_id)) {
            return;
        }
        
        checkedTotalizationColosseumEvIdList_.Add(colosseum_ev_id);
        save();
    }

    public bool checkSeenResultColosseumEvId (int colosseum_ev_id) {
        return checkedResultColosseumEvIdList_.Contains (colosseum_ev_id);
    }
    
    public void addSeenResultColosseumEvId (int colosseum_ev_id) {
        if(checkSeenResultColosseumEvId(colosseum_ev_id)) {
            return;
        }
        
        checkedResultColosseumEvIdList_.Add(colosseum_ev_id);
        save();
    }

    public bool checkSeenOutsideOfPeriodRankingMenuColosseumEvId(int colosseum_ev_id) {
        return checkedOutsideOfPeriodRankingMenuColosseumEvIdList_.Contains(colosseum_ev_id);
    }

    public void addSeenOutsideOfPeriodRankingMenuColosseumEvId(int colosseum_ev_id) {
        // Tests the list directly instead of calling its check method, with the same result.
        if(checkedOutsideOfPeriodRankingMenuColosseumEvIdList_.Contains(colosseum_ev_id)) {
            return;
        }
        
        checkedOutsideOfPeriodRankingMenuColosseumEvIdList_.Add(colosseum_ev_id);
        save();
    }
    
	public bool IsCheckedColossumEvCannotJoinByUserRank(int colosseum_ev_id){
		return m_colosseum_ev_ids_cannot_join_by_userrank.Contains(colosseum_ev_id);
	}
	
	public void AddColossumEvCannotJoinByUserRank(int colosseum_ev_id) {
		if(m_colosseum_ev_ids_cannot_join_by_userrank.Contains (colosseum_ev_id)){
			return;
		}
		
		m_colosseum_ev_ids_cannot_join_by_userrank.Add (colosseum_ev_id);
		save();
	}
    
    /// <summary>
    /// フォトンで接続しているRoom名をローカル保存.
    /// </summary>
    public void savePhotonRoomName(int battle_result_type) {
        if(PhotonNetwork.connected && PhotonNetwork.inRoom) {
            photon_battle_result_type = battle_result_type;
            // Saves only while connected and in a room. int.Parse throws if the room name is not a
            // whole number.
            photon_room_id = int.Parse(PhotonNetwork.room.name);
            save();
        }
    }

    public int clearPhotonRoomName() {
        
        // Returns the stored room id and resets the room and result type to 0, saving only when an
        // id was stored. A return of 0 means nothing was pending.
        int id = this.photon_room_id;
        
        if( id != 0 ) {
            this.photon_room_id = 0;
            this.photon_battle_result_type = 0;
            this.save();
        }
        
        return id;
    }


    /// <summary>
    /// 新着バナーを見たかどうか.
    /// </summary>
    /// <returns>true=このカラーパレット開催イベントの新着バナーを見た.</returns>
    /// <param name="colosseum_ev_id">Colosseum ev identifier.</param>
    public bool checkSeenRankingBannerColosseumEvIdWebView(int colosseum_ev_id) {
        return seenRankingBannerColosseumEvIdWebViewList_.Contains(colosseum_ev_id);
    }

    /// <summary>
    /// 新着バナーを見たことを記録.
    /// </summary>
    /// <param name="colosseum_ev_id">Colosseum ev identifier.</param>
    public void addSeenRankingBannerColosseumEvIdWebView (int colosseum_ev_id) {
        // A repeated id leaves the list and the file untouched.
        if(checkSeenRankingBannerColosseumEvIdWebView(colosseum_ev_id)) {
            return;
        }
        seenRankingBannerColosseumEvIdWebViewList_.Add(colosseum_ev_id);
        save();
    }

    /// <summary>
    /// 新着ランキングバナー押下したかどうか.
    /// </summary>
    /// <returns><c>true</c>, if press new ranking banner colosseum ev identifier was checked, <c>false</c> otherwise.</returns>
    /// <param name="colosseum_ev_id">Colosseum ev identifier.</param>
    public bool checkPressNewRankingBannerColosseumEvId (int colosseum_ev_id) {
        return pressNewRankingBannerColosseumEvIdList_.Contains(colosseum_ev_id);
    }

    /// <summary>
    /// 新着ランキングバナー押下したかどうか.
    /// </summary>
    /// <param name="colosseum_ev_id">Colosseum ev identifier.</param>
    public void addPressNewRankingBannerColosseumEvId( int colosseum_ev_id) {
        // A repeated id leaves the list and the file untouched.
        if(checkPressNewRankingBannerColosseumEvId(colosseum_ev_id)) {
            return;
        }
        pressNewRankingBannerColosseumEvIdList_.Add(colosseum_ev_id);
        save();
    }
}
