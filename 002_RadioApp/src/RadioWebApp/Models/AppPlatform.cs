/*
 * Three platforms; IOS is first, so it is the default value.
 */
namespace RadioWebApp.Models
{
	public enum AppPlatform
	{
		IOS, 
		ANDROID, 
		WINDOWSPHONE
	}
}
