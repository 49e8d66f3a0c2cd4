// Stand-in for the Anti-Cheat Toolkit's ObscuredInt (CodeStage.AntiCheat.ObscuredTypes): not the real library.
// An int kept masked in memory: the value is stored XORed with a random key chosen for each instance.
// Converts to and from int implicitly; ToString() gives the plain number.

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		// System.Random, not UnityEngine.Random: masking must not move the game's seeded random sequence.
		private static readonly System.Random keys = new System.Random();

		// default(ObscuredInt) has key 0 and hidden value 0, which reads as 0.
		private int currentCryptoKey;
		private int hiddenValue;

		private ObscuredInt(int value)
		{
			lock (keys)
			{
				currentCryptoKey = keys.Next(1, int.MaxValue);
			}
			hiddenValue = value ^ currentCryptoKey;
		}

		private int Decrypt()
		{
			return hiddenValue ^ currentCryptoKey;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.Decrypt();
		}

		public static ObscuredInt operator --(ObscuredInt input)
		{
			return new ObscuredInt(input.Decrypt() - 1);
		}

		public override string ToString()
		{
			return Decrypt().ToString();
		}
	}
}
