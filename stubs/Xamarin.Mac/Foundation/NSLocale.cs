// Stand-in for Xamarin.Mac's Foundation.NSLocale: the system's preferred languages, read from LANG
// (for example de_DE.UTF-8 gives "de-DE"). An unset LANG, or C/POSIX, gives "en".
using System;

namespace Foundation
{
	public class NSLocale
	{
		public static string[] PreferredLanguages {
			get {
				var lang = (Environment.GetEnvironmentVariable ("LANG") ?? "").Split ('.', '@')[0];
				if (lang == "" || lang == "C" || lang == "POSIX")
					lang = "en";
				return new[] { lang.Replace ('_', '-') };
			}
		}
	}
}
