/*
 * Shows a name and rank window in the colosseum cut-in panel. createAndPlay loads the prefab and
 * adds this component to the new instance. It then parents the window under the child path mapped
 * to the given position and fills its name and rank labels through setParameter. The attach paths
 * are relative to the cut-in panel's transform passed in by the caller.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICilosseumRankingUserWindow : UnityEngine.MonoBehaviour
{

	public static readonly string _PREFAB_PATH = "Prefabs/GUI/Battle/Ranking_window";
	public enum ePosition{
		Pvp = 0,
		Groupbattle_Mine,
		Groupbattle_Left,
		Groupbattle_Right,
		/// <summary>
		/// Max has no entry in attach_path; only the four real positions have a path for
		/// createAndPlay to look up.
		/// </summary>
		Max
	}
	const string path_pvp = "cut01_transform/Ranking_window_root01";
	const string path_groupbattle_mine = "cut01_transform/user_Ranking_window_root01";
	const string path_groupbattle_left = "cut01_transform/user_Ranking_window_root02";
	const string path_groupbattle_right = "cut01_transform/user_Ranking_window_root03";
	static readonly Dictionary<ePosition, string> attach_path = new Dictionary<ePosition, string>(){
				{ePosition.Pvp, path_pvp},
				{ePosition.Groupbattle_Mine, path_groupbattle_mine},
				{ePosition.Groupbattle_Left, path_groupbattle_left},
				{ePosition.Groupbattle_Right, path_groupbattle_right},
		};

	public static void createAndPlay(Transform Panel_ColiseumCutIn_trans, ePosition attach_pos, string name_str, string rank_str)
	{

		UICilosseumRankingUserWindow main = createObject();

		Transform attach_point = Panel_ColiseumCutIn_trans.Find(attach_path[attach_pos]);
		Utility.setParent(main.gameObject, attach_point, true);

		main.setParameter(name_str, rank_str);
	}

	static UICilosseumRankingUserWindow createObject()
	{
		GameObject res = (GameObject)GameObject.Instantiate(Resources.Load(_PREFAB_PATH));
		return res.AddComponent<UICilosseumRankingUserWindow>();
	}

	void setParameter(string name_str, string rank_str)
	{
		// Requires a child "all_transform" holding "label_group" and "label_ranking", each with a
		// UILabel.
		Transform all_tf = transform.FindChild("all_transform");
		all_tf.FindChild("label_group").GetComponent<UILabel>().text = name_str;
		all_tf.FindChild("label_ranking").GetComponent<UILabel>().text = rank_str;
	}

}
