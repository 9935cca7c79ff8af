/*
 * Captures an off-screen image of what the scene cameras draw for chosen layers, and writes
 * textures to disk as PNG. The height-only Take works out a width from the screen's aspect ratio
 * and shows a processing mask around the four-argument Take. That Take draws every matching camera
 * into one temporary render texture, then copies the result into a readable texture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ScreenshotUtility
{
	public static readonly string kLastScreenshotPath = Application.persistentDataPath + "/lastscreenshot.png";

	public static Texture2D Take(LayerMask visibleLayers, int width, int height)
	{
		int value = visibleLayers.value;
		Camera[] allCameras = Camera.allCameras;
		List<Camera> list = new List<Camera>(allCameras.Length);
		Camera[] array = allCameras;
		foreach (Camera camera in array)
		{
			// A camera takes part if it renders at least one of the requested layers. The mask is
			// not applied to it, so each camera still draws all of its own layers.
			if ((camera.cullingMask & value) != 0)
			{
				list.Add(camera);
			}
		}
		// Cameras are sorted by ascending depth, so later cameras draw over earlier ones in the
		// shared texture.
		list.Sort(delegate(Camera cam1, Camera cam2)
		{
			return cam1.depth.CompareTo(cam2.depth);
		});
		GameObject gameObject = new GameObject("__ScreenshotCameraContainer", typeof(Camera));
		Camera component = gameObject.GetComponent<Camera>();
		// The temporary texture has a 16-bit depth buffer and 4x anti-aliasing. It is returned to
		// the pool below, after its pixels have been read.
		RenderTexture temporary = RenderTexture.GetTemporary(width, height, 16, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 4);
		foreach (Camera item in list)
		{
			// One throwaway camera takes on each source camera's settings in turn. targetTexture
			// is set after CopyFrom so that the copied settings cannot redirect the output.
			component.CopyFrom(item);
			component.targetTexture = temporary;
			component.Render();
		}
		RenderTexture.active = temporary;
		Texture2D texture2D = new Texture2D(width, height, TextureFormat.RGB24, false);
		texture2D.ReadPixels(new Rect(0f, 0f, width, height), 0, 0, recalculateMipMaps: false);
		texture2D.Apply();
		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary(temporary);
		UnityEngine.Object.Destroy(gameObject);
		return texture2D;
	}

	public static void Save(Texture2D texScreenshot, string outputPath)
	{
		File.WriteAllBytes(outputPath, texScreenshot.EncodeToPNG());
	}

	public static Texture2D Take(LayerMask visibleLayers, int height)
	{
		ProcessingMask.Show(null);
		// Keeps the screen's aspect ratio. At 1920x1080 with height 540, the width is
		// 1920/1080*540 = 960.
		int width = (int)((float)Screen.width / (float)Screen.height * (float)height);
		Texture2D result = ScreenshotUtility.Take(visibleLayers, width, height);
		ProcessingMask.Hide();
		return result;
	}
}
