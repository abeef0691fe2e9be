// Stand-in for RailoUtil.RailoCFMXCompat (ColdFusion's CFMX_COMPAT cipher as Railo ports it): a keystream from three key-seeded linear feedback shift registers XORed onto the data, so the same call encrypts and decrypts.
namespace RailoUtil {
	public class RailoCFMXCompat {
		const uint MaskA = 0x80000062, MaskB = 0x40000020, MaskC = 0x10000002;
		const uint Rot0A = 0x7fffffff, Rot0B = 0x3fffffff, Rot0C = 0x0fffffff;
		const uint Rot1A = 0x80000000, Rot1B = 0xc0000000, Rot1C = 0xf0000000;

		uint lfsrA, lfsrB, lfsrC;

		public byte[] transformString (string key, byte[] inBytes) {
			SetKey(key);
			byte[] outBytes = new byte[inBytes.Length];
			for (int i = 0; i < inBytes.Length; i++) outBytes[i] = (byte)(inBytes[i] ^ NextByte());
			return outBytes;
		}

		// The registers are seeded from the key's characters (repeated up to 12): A from 0-3, B from 4-7, C from 8-11.
		void SetKey (string key) {
			if (string.IsNullOrEmpty(key)) key = "Default Seed";
			char[] seed = new char[key.Length >= 12 ? key.Length : 12];
			key.CopyTo(0, seed, 0, key.Length);
			for (int i = 0; key.Length + i < 12; i++) seed[key.Length + i] = seed[i];
			lfsrA = 0x13579bdf;
			lfsrB = 0x2468ace0;
			lfsrC = 0xfdb97531;
			for (int i = 0; i < 4; i++) {
				lfsrA = (lfsrA << 8) | seed[i];
				lfsrB = (lfsrB << 8) | seed[i + 4];
				lfsrC = (lfsrC << 8) | seed[i + 8];
			}
			if (lfsrA == 0) lfsrA = 0x13579bdf;
			if (lfsrB == 0) lfsrB = 0x2468ace0;
			if (lfsrC == 0) lfsrC = 0xfdb97531;
		}

		// Register A's low bit chooses whether B or C steps; each key bit is B's output XOR C's.
		byte NextByte () {
			int crypto = 0;
			uint b = lfsrB & 1;
			uint c = lfsrC & 1;
			for (int i = 0; i < 8; i++) {
				if ((lfsrA & 1) != 0) {
					lfsrA = ((lfsrA ^ MaskA) >> 1) | Rot1A;
					if ((lfsrB & 1) != 0) {
						lfsrB = ((lfsrB ^ MaskB) >> 1) | Rot1B;
						b = 1;
					} else {
						lfsrB = (lfsrB >> 1) & Rot0B;
						b = 0;
					}
				} else {
					lfsrA = (lfsrA >> 1) & Rot0A;
					if ((lfsrC & 1) != 0) {
						lfsrC = ((lfsrC ^ MaskC) >> 1) | Rot1C;
						c = 1;
					} else {
						lfsrC = (lfsrC >> 1) & Rot0C;
						c = 0;
					}
				}
				crypto = (crypto << 1) | (int)(b ^ c);
			}
			return (byte)crypto;
		}
	}
}
