/*
 * Gives every level the same XP cap of 500; the level is not read.
 */
using UnityEngine;

public class XpHelper
{
	
	public int GetMaxXpByLevel(int level)
	{
		return 500;
	}
	

}
