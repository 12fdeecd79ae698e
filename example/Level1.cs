using UnityEngine;

public static class Level1
{
	public static void Build()
	{
		var lv = Common.LevelScene("musicLevel1", -10, -6, 130, 10, 0, 1);
		Kit.Box("Ground", -10, -2, 130, 0);
		Level1Script.Build(lv);
	}
}
