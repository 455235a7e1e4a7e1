// Stand-in for the NativeShare plugin: keeps the file path of every share (the game shares a screenshot).
using System.Collections.Generic;

public class NativeShare
{
	public static List<string> files = new List<string>();
	public static void Share(string body, string filePath = null, string url = null, string subject = "", string mimeType = "text/html", bool chooser = false, string chooserText = "Select sharing app") { files.Add(filePath); }
}
