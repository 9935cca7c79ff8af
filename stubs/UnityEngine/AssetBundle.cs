// Stand-in for Unity's AssetBundle: a zip of assets in the format of src/Resources, read by the same AssetReader.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly byte[] m_Data;

		internal AssetBundle(byte[] data)
		{
			m_Data = data;
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			AssetBundleCreateRequest r = new AssetBundleCreateRequest();
			try
			{
				using (new ZipArchive(new MemoryStream(binary)))
				{
				}
				r.assetBundle = new AssetBundle(binary);
			}
			catch (InvalidDataException)
			{
			}
			r.isDone = true;
			return r;
		}

		public Object LoadAsset(string name, Type type)
		{
			using (ZipArchive zip = new ZipArchive(new MemoryStream(m_Data)))
			{
				foreach (ZipArchiveEntry e in zip.Entries)
				{
					if (Path.GetFileNameWithoutExtension(e.Name) != name)
						continue;
					using (Stream s = e.Open())
					{
						MemoryStream ms = new MemoryStream();
						s.CopyTo(ms);
						Object o = AssetReader.Read(name, Path.GetExtension(e.Name), ms.ToArray(), type);
						if (o != null)
							return o;
					}
				}
			}
			return null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}
}
