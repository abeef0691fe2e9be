// Stand-in for Lzf.LZF (the C# port of liblzf): real LZF compression and decompression in liblzf's format.
using System;

namespace Lzf {
	// The format: a control byte below 32 starts a run of control+1 literal bytes; otherwise its top 3 bits hold
	// the length-2 of a back-reference (7: one more byte is added to it) and its low 5 bits with the next byte
	// hold the distance-1 back into the output (up to 8192).
	public class LZF {
		const int HashLog = 14;
		const int MaxLiteral = 32;
		const int MaxOffset = 1 << 13;
		const int MaxReference = (1 << 8) + (1 << 3);

		readonly int[] table = new int[1 << HashLog];

		// Returns the compressed length, or 0 when it does not fit in output.
		public int Compress (byte[] input, int inputLength, byte[] output, int outputLength) {
			Array.Clear(table, 0, table.Length);
			int ip = 0;
			int op = 0;
			int literalStart = 0;
			while (ip + 2 < inputLength) {
				int h = Hash(input, ip);
				int r = table[h] - 1;
				table[h] = ip + 1;
				if (r >= 0 && ip - r <= MaxOffset && input[r] == input[ip] && input[r + 1] == input[ip + 1] && input[r + 2] == input[ip + 2]) {
					int max = Math.Min(inputLength - ip, MaxReference);
					int len = 3;
					while (len < max && input[r + len] == input[ip + len]) len++;
					op = Literals(input, literalStart, ip - literalStart, output, op, outputLength);
					int off = ip - r - 1;
					int l = len - 2;
					if (op < 0 || op + (l < 7 ? 2 : 3) > outputLength) return 0;
					if (l < 7) {
						output[op++] = (byte)((l << 5) | (off >> 8));
					} else {
						output[op++] = (byte)((7 << 5) | (off >> 8));
						output[op++] = (byte)(l - 7);
					}
					output[op++] = (byte)off;
					for (int i = ip + 1; i < ip + len && i + 2 < inputLength; i++) table[Hash(input, i)] = i + 1;
					ip += len;
					literalStart = ip;
				} else {
					ip++;
				}
			}
			op = Literals(input, literalStart, inputLength - literalStart, output, op, outputLength);
			return op < 0 ? 0 : op;
		}

		// Returns the decompressed length, or 0 when the data is broken or does not fit in output.
		public int Decompress (byte[] input, int inputLength, byte[] output, int outputLength) {
			int ip = 0;
			int op = 0;
			while (ip < inputLength) {
				int ctrl = input[ip++];
				if (ctrl < 32) {
					int n = ctrl + 1;
					if (op + n > outputLength || ip + n > inputLength) return 0;
					Buffer.BlockCopy(input, ip, output, op, n);
					ip += n;
					op += n;
				} else {
					int len = ctrl >> 5;
					if (len == 7) {
						if (ip >= inputLength) return 0;
						len += input[ip++];
					}
					len += 2;
					if (ip >= inputLength) return 0;
					int r = op - ((ctrl & 0x1f) << 8) - input[ip++] - 1;
					if (r < 0 || op + len > outputLength) return 0;
					for (int i = 0; i < len; i++) output[op++] = output[r++];
				}
			}
			return op;
		}

		static int Hash (byte[] data, int i) {
			uint v = (uint)(data[i] << 16 | data[i + 1] << 8 | data[i + 2]);
			return (int)((v * 2654435761u) >> (32 - HashLog));
		}

		static int Literals (byte[] input, int start, int count, byte[] output, int op, int outputLength) {
			while (count > 0) {
				int n = Math.Min(count, MaxLiteral);
				if (op + 1 + n > outputLength) return -1;
				output[op++] = (byte)(n - 1);
				Buffer.BlockCopy(input, start, output, op, n);
				op += n;
				start += n;
				count -= n;
			}
			return op;
		}
	}
}
