
/// <summary>
/// 画面で使うメッセージID (TextMessage.getMessage に渡す).
/// </summary>
public class MsgMessage {
	/// <summary>
	/// 拠点選択画面の画面情報
	/// </summary>
	public const int id_base_03 = 40002;
}
