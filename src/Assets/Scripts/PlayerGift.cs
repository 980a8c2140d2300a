/*
 * Plain data for one gift: type, amount, description and code.
 */
using UnityEngine;

public class PlayerGift {

	public string description;
	public string code;
	public PlayerGiftType type;
	public int amount;

}
