/*
 * Serializable listing entry for one gacha: id, name, type, banner and swipe images, a sort
 * number, and start and end stamps kept as strings.
 */
using System;

namespace Param
{


    [Serializable]
    public class GachaManageData : JsonParamBase
    {
        public int id;		//  ガチャID
        public string gacha_name;       //  ガチャ名
        public int gacha_type;          //  ガチャタイプ
        public string banner_image;     //  バナー画像
        public string swipe_image;     //  スワイプ画像
        public int sort_num;            //  ソート番号
        public string gacha_start_stamp;    //  ガチャスタート日時
        public string gacha_end_stamp;      //  ガチャエンド日時
    }
}
