using UnityEngine;

/// <summary>One builder per build index. The scenes stand in for the scene files, which are not written.</summary>
public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene(0, Boot);
		Engine.RegisterScene(1, Title.Build);
		Engine.RegisterScene(2, Level1.Build);
		Engine.RegisterScene(3, Level2.Build);
		Engine.RegisterScene(4, Level3.Build);
		Engine.RegisterScene(5, Ending.Build);
	}

	static void Boot() => Kit.Obj("FirstScene").Add<FirstScene>();
}
