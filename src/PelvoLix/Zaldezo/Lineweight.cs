namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Lineweight in hundredths of a millimetre, or one of the negative special values.
	/// </summary>
	public enum Lineweight
	{
		mm000 = 0,
		mm005 = 5,
		mm009 = 9,
		mm013 = 13,
		mm015 = 15,
		mm018 = 18,
		mm020 = 20,
		mm025 = 25,
		mm030 = 30,
		mm035 = 35,
		mm040 = 40,
		mm050 = 50,
		mm053 = 53,
		mm060 = 60,
		mm070 = 70,
		mm080 = 80,
		mm090 = 90,
		mm100 = 100,
		mm106 = 106,
		mm120 = 120,
		mm140 = 140,
		mm158 = 158,
		mm200 = 200,
		mm211 = 211,
		ByLayer = -1,
		ByBlock = -2,
		ByLineWeightDefault = -3
	}
}
