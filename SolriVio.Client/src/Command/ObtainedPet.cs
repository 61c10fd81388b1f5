/*
 * Raises OnExecute with the obtained pet's UID; when nothing is subscribed, Execute does nothing.
 */
namespace SolriVio.Client.Command
{
	public class ObtainedPet
	{
		public static void Execute(string petUID)
		{
			if (OnExecute != null)
			{
				OnExecute(petUID);
			}
		}
		
		public delegate void ObtainedPetHandler(string petUID);
		public static event ObtainedPetHandler OnExecute;
	}
}
