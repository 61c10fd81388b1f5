/*
 * Passes a material id and repeat count to the current character's compose routine.
 */
namespace SolriVio.Client.Command
{
	// 执行合成
    public class ComposeItem
	{
        public ComposeItem()
		{
		}

        public static void Execute(int matId, int times)
        {
            GameWorld.Instance.CurrentCharacter.DoItemCompose(matId, times);
        }
	}
}
