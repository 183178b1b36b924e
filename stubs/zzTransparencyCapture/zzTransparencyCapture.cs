// Stands in for zzTransparencyCapture (a screenshot helper keeping transparency): nothing is rendered, so the capture
// is a blank texture of the requested size; captureScreenshot still writes it as a PNG file.
using System.IO;
using UnityEngine;

public class zzTransparencyCapture
{
	public static Texture2D capture(Rect pRect)
	{
		return new Texture2D((int)pRect.width, (int)pRect.height, TextureFormat.ARGB32, false);
	}

	public static void captureScreenshot(string pFileName)
	{
		var lScreenshot = capture(new Rect(0, 0, Screen.width, Screen.height));
		try
		{
			File.WriteAllBytes(pFileName, lScreenshot.EncodeToPNG());
		}
		finally
		{
			Object.DestroyImmediate(lScreenshot);
		}
	}
}
