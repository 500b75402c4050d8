/*
 * Both methods have empty bodies, so calling them does nothing.
 */
using UnityEngine;


public class SafariView  
{

	public static void SafariViewPlugin_Init(string gameObject, string url)
	{
	}

	public static void SafariViewPlugin_Destroy()
	{
	}
}
