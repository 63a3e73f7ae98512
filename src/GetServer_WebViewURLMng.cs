/*
 * Fetches a list of web-view entries from the server and caches it in a static array that
 * GetWebViewURL reads by index. The fetch coroutine shows the loading icon through the tagged
 * PartManager and waits on the shared WWWManager. On a negative error code it hides the icon,
 * waits on the error window and sends the request again. The response body is parsed into the
 * cache only after a request succeeds.
 */
using UnityEngine;
using System.Collections;
using CommonDefine;

public class GetServer_WebViewURLMng : MonoBehaviour
{
    static Param.WebviewData[] webViewURL_;

    private static PartManager mPartManager_ = null;
    private static PartManager partManager_
    {
        get
        {
            // Looked up by tag on first use and cached for every later call.
            if (mPartManager_ == null)
            {
                mPartManager_ = GameObject.FindGameObjectWithTag("PartManager").GetComponent<PartManager>();
            }
            return mPartManager_;
        }
    }

    public static string GetWebViewURL(int index)
    {
        // Returns an empty string until the fetch has filled the cache, or when the index is past
        // its end; with three entries, index 3 gives an empty string.
        if (webViewURL_ == null || index >= webViewURL_.Length)
        {
            return string.Empty;
        }

        return webViewURL_[index].url;
    }

    //=========================================================================
    // GetServer_WebViewURL() webviewURL取得処理
    //=========================================================================
    #region
    public static IEnumerator GetServer_WebViewURL()
    {
        WWWManager wwwMng = WWWManager.Instance;

        int errCode = 0;
        do
        {
            // ロード演出表示
            partManager_.showLoadingIcon(true, true);

            // webViewURLデータ取得
            wwwMng.initRequest();
            wwwMng.sendRequest(URL.GET_WEBVIEW_URL);
            while (!wwwMng.isDone())
            {
                yield return null;
            }

            // エラーチェック
            errCode = wwwMng.getError();
            // Negative codes mean failure, and the do-while reruns the whole request after the
            // error window's coroutine ends, so this coroutine finishes only once a request
            // succeeds.
            if (errCode < 0)
            {
                partManager_.showLoadingIcon(false, true);

                Debug.Log("[GetServer_WebViewURLMng] www err");
                Debug.Log("Err Code = [" + System.Enum.GetName(typeof(Error_Code), wwwMng.getError()) + "]");

                yield return CommErrorWindow.Instance.errorCheck(errCode);
            }

        } while (errCode < 0);

        // ロード演出非表示
        partManager_.showLoadingIcon(false, true);

        // JSON解析
        JsonParamBase.parce_basic(out webViewURL_, wwwMng.getResponseBody(), "webview_data");

        Debug.Log(wwwMng.getResponseBody());
    }
    #endregion
}
