/*
 * Carries no data beyond its type, and Process does nothing.
 */
namespace LanleVo.Simulation
{
	public class PlayerEventShowTutorialCity : PlayerEvent
	{
		public PlayerEventShowTutorialCity()
		{
		}

		public override PlayerEvent.EventType Type
		{
			get
			{
				return PlayerEvent.EventType.ShowTutorialCity;
			}
		}

		public override void Process(Game game, Player player)
		{
		}
	}
}
