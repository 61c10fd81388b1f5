/*
 * Pairs an item id with an amount; ItemCompose holds a list of these.
 */
namespace SolriVio.Client.Config
{
	public class ComposeItemInfo
	{
		public int Id;
		public int Amount;
	}
}
