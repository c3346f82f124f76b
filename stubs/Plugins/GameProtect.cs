// Stand-in for the GameProtect anti-tamper SDK: it has no signature to check here, so its verification
// never passes (src/Demo.cs reads the answer as "the build is fake").
namespace xmLibrary
{
	public class GameProtect
	{
		public static GameProtect instance { get; } = new GameProtect();

		public void SetClassMd5()
		{
		}

		public string GetSignatureMD5()
		{
			return "";
		}

		public string GetClassesMD5Sb()
		{
			return "";
		}

		public string GetNativeLibsSb()
		{
			return "";
		}

		public bool ToCheckVerificationLocal(string appId, string version, string signatureMd5, string classesMd5, string nativeLibs)
		{
			return true;
		}
	}
}
