/*
 * Holds the sprite that BattleUnitItem13 reads in Awake and shows after its poison throw.
 */
using UnityEngine;

public class BattleUnitItemHealEmpty : MonoBehaviour
{
	public Sprite empty;
}
