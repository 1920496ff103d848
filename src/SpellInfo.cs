/*
 * Pairs a spell with strength 3 − 2·e^(−0.05·numTricks): 1 at zero tricks, rising toward 3.
 */
using UnityEngine;

public class SpellInfo {
	public MagicSpell spell;
	public float strength;

	public SpellInfo(MagicSpell spell, int numTricks) {
		this.spell = spell;
		this.strength = 3 - (2 * Mathf.Exp(-0.05f * numTricks));
	}
}
