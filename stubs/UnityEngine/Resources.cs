// Stand-in for the Unity engine: Resources, assets loaded by path from the Resources folder beside the built program (AppContext.BaseDirectory), as a build holds them. Text and binary files load as a TextAsset ("Texts/Texts" finds Resources/Texts/Texts.txt, .bytes ...); nothing else is stored.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly string[] s_arrTextExtensions = { ".txt", ".bytes", ".xml", ".json", ".csv", ".html", ".htm", ".yaml", ".fnt" };

		// The asset at the path (without extension), or null if there is none of that type.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				return null;
			}
			string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
			foreach (string extension in s_arrTextExtensions)
			{
				string filePath = basePath + extension;
				if (File.Exists(filePath))
				{
					TextAsset asset = new TextAsset(File.ReadAllBytes(filePath));
					asset.name = Path.GetFileName(path);
					return asset;
				}
			}
			return null;
		}

		// Nothing is cached, so there is nothing to unload; the operation is done at once.
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation();
			operation.m_bDone = true;
			return operation;
		}
	}
}
