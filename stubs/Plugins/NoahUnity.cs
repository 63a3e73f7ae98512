// Stand-in for the ad SDK (NoahUnity: Noah, NoahHandlerInterface): it connects, shows nothing and
// offers no rewards. Its answers go, as the SDK's do, on the next frame by SendMessage to the
// handler object named "Noah", as JSON text {"result":code[,"action_id":id]}.
using System;
using System.Collections;
using UnityEngine;

namespace NoahUnity
{
    /// <summary>What the SDK calls back on its handler.</summary>
    public interface NoahHandlerInterface
    {
        void OnConnect(string arg);
        void OnCommit(string arg);
        void OnGUID(string arg);
        void OnBannerView(string arg);
        void OnReview(string arg);
        void OnRewardView(string arg);
    }

    public class Noah
    {
        public enum ResultState { SUCCESS_Finish, SUCCESS_Sended, SUCCESS_Not, SUCCESS_FinishExecuteAction, SUCCESS_FinishExecuteRedirect, ERR_StartProcess, ERR_APIErrorBase }
        public enum BannerSize { SIZE_NONE, SIZE_320x50 }
        public enum BannerEffect { ANIMATION_DEFAULT }
        public enum RewardEffect { ANIMATION_DEFAULT, xeffect_leftToRight }
        public enum Orientation { LANDSCAPE }

        public static Noah Instance { get; } = new Noah();

        /// <summary>A result code of a callback as a ResultState; an unknown code is a server error.</summary>
        public static ResultState ConvertResultState(int code)
        {
            return Enum.IsDefined(typeof(ResultState), code) ? (ResultState)code : ResultState.ERR_APIErrorBase;
        }

        public string GetVersion() { return "stand-in"; }
        public void SetDebugMode(bool debug) { }
        public void Connect(string consumerKey, string secretKey) { Answer("OnConnect", ResultState.SUCCESS_Finish, null); }
        public void Connect(string consumerKey, string secretKey, string actionId) { Connect(consumerKey, secretKey); }
        public void Commit(string actionId) { Answer("OnCommit", ResultState.SUCCESS_Sended, actionId); }
        public void SetGUID(string guid) { Answer("OnGUID", ResultState.SUCCESS_Finish, null); }
        public void Suspend() { }
        public void Resume() { }
        public void Close() { }

        public bool GetBannerFlag() { return false; }
        public bool GetReviewFlag() { return false; }
        public bool GetRewardFlag() { return false; }
        public bool GetOfferFlag() { return false; }
        public int GetRewardNum() { return 0; }
        public Vector2 GetBannerSize(BannerSize size) { return size == BannerSize.SIZE_320x50 ? new Vector2(320f, 50f) : Vector2.zero; }
        public void SetBannerEffect(BannerEffect effect) { }
        public void SetRewardEffect(RewardEffect effect) { }
        public void ShowBannerView(BannerSize size, float x, float y) { Answer("OnBannerView", ResultState.SUCCESS_Not, null); }
        public void CloseBanner() { }
        public void Review() { Answer("OnReview", ResultState.SUCCESS_Not, null); }
        public void ShowRewardView(float x, float y) { Answer("OnRewardView", ResultState.SUCCESS_Not, null); }
        public void Offer(string guid, Orientation orientation) { }

        static void Answer(string callback, ResultState result, string actionId)
        {
            var handler = GameObject.Find("Noah");
            if (handler == null) return;
            string json = "{\"result\":" + (int)result + (actionId != null ? ",\"action_id\":\"" + actionId + "\"" : "") + "}";
            handler.GetComponent<MonoBehaviour>().StartCoroutine(NextFrame(handler, callback, json));
        }

        static IEnumerator NextFrame(GameObject handler, string callback, string json)
        {
            yield return null;
            if (handler) handler.SendMessage(callback, json, SendMessageOptions.DontRequireReceiver);
        }
    }
}
