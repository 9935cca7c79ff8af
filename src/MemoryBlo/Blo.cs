using System.IO;
using System.Text;
using UnityEngine;

namespace Blo
{
	public static class Blo
	{
		static readonly byte[] sKey = Encoding.UTF8.GetBytes("Blo");

		// Returns the inner game data bundle: the bundle's TextAsset "data" XOR-ed with the repeating key
		public static byte[] Get(AssetBundle bundle)
		{
			TextAsset data = bundle.LoadAsset("data", typeof(TextAsset)) as TextAsset;
			if (data == null)
			{
				throw new InvalidDataException("The game data bundle holds no data");
			}

			byte[] src = data.bytes;
			byte[] ret = new byte[src.Length];
			for (int i = 0; i < src.Length; i++)
			{
				ret[i] = (byte)(src[i] ^ sKey[i % sKey.Length]);
			}
			return ret;
		}
	}
}
