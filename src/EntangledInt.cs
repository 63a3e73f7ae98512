/// <summary>
/// An int that is never kept as itself in memory: it is stored XORed with a random key, a new key
/// on each write.
/// </summary>
public class EntangledInt
{
	private static readonly System.Random random_ = new System.Random();

	private int key_;
	private int entangled_;

	public EntangledInt() : this(0)
	{
	}

	public EntangledInt(int value)
	{
		Value = value;
	}

	public int Value
	{
		get { return entangled_ ^ key_; }
		set
		{
			lock (random_) key_ = random_.Next(int.MinValue, int.MaxValue);
			entangled_ = value ^ key_;
		}
	}

	/// <summary>
	/// 破棄. Clears the stored value and key; Value reads 0 afterwards.
	/// </summary>
	public void Delete()
	{
		key_ = 0;
		entangled_ = 0;
	}

	public static implicit operator int(EntangledInt v)
	{
		return v.Value;
	}
}
