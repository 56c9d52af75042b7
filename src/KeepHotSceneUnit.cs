/*
 * Plain data holder for a unit's position, size, combat stats, speed and two flags.
 */
using UnityEngine;

public class KeepHotSceneUnit{
	public Vector2 position;
	public Vector2 size;
	public int hp, hpmax, atk, def;
	public float speed;
	public bool isAfraid;
	public bool isAttack;
}
