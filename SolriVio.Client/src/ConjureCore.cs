/*
 * Holds the conjure config and groups its ten-draw output rows by Classify into two lookups, one
 * for common draws and one for gem draws. Init must run before GetTenOutput, since both
 * dictionaries are null until then and a lookup would throw. Within each Classify group, rows keep
 * their config order.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
	public class ConjureCore
	{
		static readonly ConjureCore _instance = new ConjureCore ();

		Conjure conjureConfig;
		Dictionary<int, List<TenConjureOutput>> tenCommonOutputs;
		Dictionary<int, List<TenConjureOutput>> tenGemOutputs;

		public static ConjureCore Instance 
		{
			get
			{
				return _instance;
			}
		}

		public ConjureCore ()
		{
		}

		public Conjure ConjureConfig 
		{
			get {
				return conjureConfig;
			}
			private set {
				conjureConfig = value;
			}
		}

		/// <summary>
		/// Calling Init again replaces both dictionaries, so the groups are rebuilt rather than
		/// doubled.
		/// </summary>
		public void Init()
		{
			ConjureConfig = ConfigManager.Instance.GetConfig<Conjure>();

			tenCommonOutputs = new Dictionary<int, List<TenConjureOutput>>();
			tenGemOutputs = new Dictionary<int, List<TenConjureOutput>> ();
			buildTenCommonConjureInfo ();
			buildTenGemConjureInfo ();
		}

		/// <summary>
		/// Common draws read the common table and every other type reads the gem table; an unknown
		/// classify returns null, not an empty list.
		/// </summary>
		public List<TenConjureOutput> GetTenOutput(ConjureType type, int classify)
		{
			Dictionary<int, List<TenConjureOutput>> outputs = type == ConjureType.Common ? tenCommonOutputs : tenGemOutputs;
			if (outputs.ContainsKey (classify)) 
			{
				return outputs [classify];
			}

			return null;
		}

		/// <summary>
		/// A null output array leaves the common lookup empty. For example, rows with Classify 1, 2
		/// and 1 give key 1 two rows and key 2 one row. buildTenGemConjureInfo does the same for
		/// the gem rows.
		/// </summary>
		void buildTenCommonConjureInfo()
		{
			if (ConjureConfig.TenCommonConjureOutputs == null)
				return;

			foreach (var output in ConjureConfig.TenCommonConjureOutputs) 
			{
				if (!tenCommonOutputs.ContainsKey (output.Classify)) 
				{
					tenCommonOutputs.Add (output.Classify, new List<TenConjureOutput> ());
				} 
				tenCommonOutputs [output.Classify].Add (output);
			}
		}

		void buildTenGemConjureInfo()
		{
			if (ConjureConfig.TenGemConjureOutputs == null)
				return;

			foreach (var output in ConjureConfig.TenGemConjureOutputs) 
			{
				if (!tenGemOutputs.ContainsKey (output.Classify)) 
				{
					tenGemOutputs.Add (output.Classify, new List<TenConjureOutput> ());
				} 
				tenGemOutputs [output.Classify].Add (output);
			}
		}
	}
}
