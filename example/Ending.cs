using UnityEngine;

public static class Ending
{
	public static void Build()
	{
	}
}
