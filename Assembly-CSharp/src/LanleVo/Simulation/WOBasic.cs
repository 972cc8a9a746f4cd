/*
 * Plain terrain object that only skips one extra integer stored after the base data by saves of
 * two particular versions.
 */
namespace LanleVo.Simulation
{
	class WOBasic : TerrainObject
	{
		public WOBasic() : base()
		{
		}
		
		public override void Load(Serializer serializer, World world, MapDesc mapDesc)
		{
			base.Load(serializer, world, mapDesc);
			
			if(serializer.SaveVersion == SaveVersion.AddedLockedStateForTOs || serializer.SaveVersion == SaveVersion.MoveGameOverToDescription)
			{
				serializer.GetInt();
			}
		}
	}
}
