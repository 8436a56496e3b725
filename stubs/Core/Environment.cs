// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Environment).
namespace Sce.PlayStation.Core.Environment
{
	public static class SystemEvents
	{
		// The device's events (the home button) come as the "quit" line of the touch input, see Touch
		public static void CheckEvents() { }
	}

	public static class SystemParameters
	{
		// The device's language, from LANG: "fr_FR.UTF-8" gives "fr-FR"; unset or "C" gives "en-US"
		public static string Language
		{
			get
			{
				string lang = System.Environment.GetEnvironmentVariable("LANG");
				if (string.IsNullOrEmpty(lang) || lang == "C" || lang == "POSIX")
					return "en-US";
				return lang.Split('.', '@')[0].Replace('_', '-');
			}
		}
	}
}
