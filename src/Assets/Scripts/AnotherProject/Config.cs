/*
 * Reads settings from the shared ServerConfig instance and builds full URLs from its templates by
 * putting the main domain in place of each asterisk and, by default, prefixing http.
 */
using System;

public class Config
{
	public static int IntSite
	{
		get { return (int)LocalData<ServerConfig>.Instance.siteId; }
	}

	public static SiteId Site
	{
		get { return LocalData<ServerConfig>.Instance.siteId; }
	}

	public static string Version
	{
		get { return LocalData<ServerConfig>.Instance.version; }
	}

	public static string MainUrl
	{
		get { return MakeUrl(LocalData<ServerConfig>.Instance.mainUrl); }
	}

	public static string OrderUrl
	{
		get { return MakeUrl(LocalData<ServerConfig>.Instance.orderUrl); }
	}
    
	public static string OpenIdUrl
	{
		get { return MakeUrl(LocalData<ServerConfig>.Instance.openIdUrl); }
	}

	public static string MakeUrl(String template, int protocol = 1)
	{
		ServerConfig gc = LocalData<ServerConfig>.Instance;
		
		String dom = template.Replace("*", gc.mainDomain);
		switch (protocol)
		{
			case 0:
				return dom;
			case 1:
				return "http://" + dom;
			default:
				return null;
		}
	}
}
