// Stand-in for the Unity engine: Shader, known only by its name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static Dictionary<string, Shader> s_dictShaders = new Dictionary<string, Shader>();

		// The shader with that name, the same object each time (there are no shader programs to look up).
		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_dictShaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.m_strName = name;
				s_dictShaders[name] = shader;
			}
			return shader;
		}
	}
}
