// Stand-in for the billing plugin (NativePlugin): answers unpaid. Every purchase is cancelled
// (USER_CANCEL) and no receipt is ever held; only a test may set another answer (testAnswer).
public static class NativePlugin
{
    /// <summary>NO_ERROR (-1) is a finished purchase; the callers compare the code with -1.</summary>
    public enum eError { NO_ERROR = -1, USER_CANCEL, ABORT_SALE, SERVICE_UNAVAILABLE, RUNTIME_ERROR, NOT_FOUND_PRODUCT, UNKNOWN_ERROR }
    /// <summary>The shop takes this code as a finished purchase, so it shares NO_ERROR's value.</summary>
    public enum ErrorCode { NPRS_NP_ERRORCODE_DIALOG_CANCELED = -1 }
    public enum eRequestStatus { INIT, REQUESTING }

    /// <summary>For tests only: the answer to the next purchases, and the receipt a finished one gives.</summary>
    public static eError testAnswer = eError.USER_CANCEL;
    public static string testReceipt = "", testSignature = "";

    static eError error = eError.NO_ERROR;
    static string receipt = "", signature = "";

    public static void initPayment(string key) { }

    public static bool requestPayment(string productId)
    {
        error = testAnswer;
        if (error == eError.NO_ERROR) { receipt = testReceipt; signature = testSignature; }
        return true;
    }

    public static eRequestStatus getRequestStatus() { return eRequestStatus.INIT; }
    public static eError getErrorCode() { return error; }
    public static string getReceipt() { return receipt; }
    public static string getSigneture() { return signature; }
    public static void resetReceiptData() { receipt = ""; signature = ""; }
    public static eRequestStatus hasFinishConsumeProduct() { return eRequestStatus.INIT; }
}
