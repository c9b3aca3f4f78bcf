/*
 * Static helpers that each open one fixed social media page through Application.OpenURL, which
 * hands the address to the platform to open.
 */
using UnityEngine;

public static class SocialMediaLinks
{
	private const string FacebookPage = "https://www.facebook.com/examplegamepage/";
	private const string TwitterPage = "https://twitter.com/ExampleStudio";
	private const string SSFacebookPage = "https://www.facebook.com/examplegamepage/";
	public static void OpenGameFacebook()
	{
		Application.OpenURL(FacebookPage);
	}

	public static void OpenSSFacebook()
	{
		Application.OpenURL(SSFacebookPage);
	}

	public static void OpenTwitter()
	{
		Application.OpenURL(TwitterPage);
	}
}
