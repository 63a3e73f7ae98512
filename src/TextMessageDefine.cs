/// <summary>
/// メッセージID定数 (TextMessage.getMessage); each name carries its id.
/// </summary>
public static class TextMessageDefine
{
	/// <summary>
	/// The number in each name equals its value, so changing a value without its name, or the
	/// reverse, leaves the two disagreeing for code that picks ids by name.
	/// </summary>
	public const int MESSAGE_DEFINE_MENU_4224 = 4224;
	public const int MESSAGE_DEFINE_MENU_4228 = 4228;
	public const int MESSAGE_DEFINE_MENU_4246 = 4246;
	public const int MESSAGE_DEFINE_MENU_4247 = 4247;
	public const int MESSAGE_DEFINE_MENU_4902 = 4902;
	public const int MESSAGE_DEFINE_MENU_4903 = 4903;
	public const int MESSAGE_DEFINE_MENU_4904 = 4904;
	public const int MESSAGE_DEFINE_MENU_4923 = 4923;
	public const int MESSAGE_DEFINE_MENU_4924 = 4924;
}
