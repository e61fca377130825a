/*
 * Which parts of the combat HUD a level shows: the attack, skill, special and potion buttons,
 * the bag and pause buttons, and the coin and gem groups. Set in the inspector per level type.
 */
using System;

[Serializable]
public class HudState
{
	public bool _attack = true;
	public bool _skill_1 = true;
	public bool _skill_2 = true;
	public bool _skill_3 = true;
	public bool _special = true;
	public bool _hp = true;
	public bool _mana = true;
	public bool _bag = true;
	public bool _pause = true;
	public bool _sc = true;
	public bool _hc = true;
}
