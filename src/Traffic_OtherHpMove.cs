/*
 * Carries one damage amount with an id, serialized as "other_id" and "other_dam" keys plus a
 * two-digit index.
 */
using ExitGames.Client.Photon;

public class Traffic_OtherHpMove
{
	/// <summary>
	/// Shared counter; each damage-constructed instance takes the next id, starting at 1, and the
	/// empty constructor is for fromHash.
	/// </summary>
	static int all_index = 0;
	public int index;
	public int dam;

	public Traffic_OtherHpMove(int damage)
	{
		this.index = ++all_index;
		this.dam = damage;
	}
	public Traffic_OtherHpMove()
	{

	}

	public void getHash(ref Hashtable data, int idx)
	{
		data.Add("other_id" + idx.ToString("00"), this.index);
		data.Add("other_dam" + idx.ToString("00"), this.dam);
	}
	public static Traffic_OtherHpMove fromHash(Hashtable data, int idx)
	{
		return new Traffic_OtherHpMove
		{
			index = (int)data["other_id" + idx.ToString("00")],
			dam = (int)data["other_dam" + idx.ToString("00")]
		};
	}
}
