/*
 * Result records for one conjure output. The base class stores the ConjureOutputType,
 * ConjureOutputAttr adds an amount, and the other two classes add an id beside the amount.
 */
using System;
using SolriVio.Base;
using SolriVio.Client;

namespace SolriVio.Client
{
	public abstract class ConjureOutputBase
	{
		public ConjureOutputType Type;
		public ConjureOutputBase(ConjureOutputType type)
		{
			Type = type;
		}
	}

	public class ConjureOutputAttr : ConjureOutputBase
	{
		public int Amount;
		public ConjureOutputAttr(ConjureOutputType type, int amount):base(type)
		{
			Amount = amount;
		}
	}

	public class ConjureOutputNotAttr : ConjureOutputBase
	{
		public int Amount;
		public int Id;
		public ConjureOutputNotAttr(ConjureOutputType type, int id, int amount):base(type)
		{
			Amount = amount;
			Id = id;
		}
	}

	/// <summary>
	/// Has the same fields as ConjureOutputNotAttr, and the separate class lets callers branch on
	/// the runtime type.
	/// </summary>
	public class ConjureOutputHero : ConjureOutputBase
	{
		public int Amount;
		public int Id;
		public ConjureOutputHero(ConjureOutputType type, int id, int amount):base(type)
		{
			Amount = amount;
			Id = id;
		}
	}
}
