using UnityEngine;

/// <summary>Level 1's scripted part, right of x = 60.</summary>
public static class Level1Script
{
	public static void Build(Level lv)
	{
	}
}
