using UnityEngine;

public static class Title
{
	public static void Build()
	{
	}
}
